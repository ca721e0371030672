/*
 * Loads consumable item rows from a bundled JSON resource into PrirorioDic.invariant["goods"], one
 * GoodsData per row keyed by its "name". Init builds the path, and AddInvariant does the reading,
 * parsing and copying. Numbers are converted in several ways. skillTarAlliance uses int.Parse, and
 * stack uses Convert.ToInt32, both unmixed. buy uses Convert.ToInt32 and then MixControl.SetMix.
 * cd and the three ranges use Convert.ToSingle and then FileControl.SetMix. Each element of values
 * uses float.Parse and then MixControl.SetMix. The loader never sets AdditionalValues, so it stays
 * null after loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using MiniJSON;
namespace CoreSystem
{
    /// <summary>
    /// Loads consumable items into PrirorioDic.invariant["goods"], keyed by name.
    /// </summary>
    public static class Goods
    {
        /// <summary>
        /// The file name is appended to PathManager.invariantPath with no separator added. The
        /// result is used as a Resources.Load path without extension.
        /// </summary>
        private static string fullPath = PathManager.invariantPath + "goods";
        public static void Init()
        {
            Debug.Log("<color=blue>***********初始化Goods***********</color>");
            AddInvariant(fullPath);
        }
        /// <summary>
        /// A missing resource only logs an error. The "goods" key is added before parsing, so a
        /// failure part way leaves the rows read so far, and a second call reaches Add with the key
        /// present.
        /// </summary>
        public static void AddInvariant(string fullPath)
        {
            TextAsset ta = Resources.Load(fullPath) as TextAsset;
            if (ta != null)
            {
                string str = ta.text;
                PrirorioDic.invariant.Add("goods", new Dictionary<string, object>());
                Dictionary<string, object> dic = Json.Deserialize(str) as Dictionary<string, object>;
                List<object> dicList = dic["goods"] as List<object>;
                foreach (object d in dicList)
                {
                    Dictionary<string, object> dic2 = (Dictionary<string, object>)d;
                    GoodsData goods = new GoodsData();
                    goods.Name = dic2["name"].ToString();
                    goods.GoodsName = dic2["goodsName"].ToString();
                    goods.Profile = dic2["profile"].ToString();
                    goods.Type = dic2["type"].ToString();
                    goods.Icon = dic2["icon"].ToString();
                    goods.ModelPath = dic2["modelPath"].ToString();
                    goods.EffectPath = dic2["effectPath"].ToString();
                    // The JSON value's text goes to int.Parse. A whole number such as 1 works, but
                    // a fractional value such as 1.5 reaches int.Parse as text with a decimal part
                    // and throws FormatException.
                    goods.SkillTarAlliance = int.Parse( dic2["skillTarAlliance"].ToString());
                    goods.Buy = MixControl.SetMix(Convert.ToInt32(dic2["buy"]));
                    // Stack stores the plain int with no SetMix call, unlike Buy on the line
                    // above.
                    goods.Stack = Convert.ToInt32(dic2["stack"]);
                    // cd, effectR, useR and warnR convert MiniJSON's number to text and back with
                    // Convert.ToSingle, then pass it through FileControl.SetMix.
                    goods.Cd = FileControl.SetMix(Convert.ToSingle(dic2["cd"].ToString()));
                    goods.EffectR = FileControl.SetMix(Convert.ToSingle(dic2["effectR"].ToString()));
                    goods.UseR = FileControl.SetMix(Convert.ToSingle(dic2["useR"].ToString()));
                    goods.WarnR = FileControl.SetMix(Convert.ToSingle(dic2["warnR"].ToString()));
                    // effects and values are copied independently, and their lengths are not
                    // compared here.
                    List<object> list1 = dic2["effects"] as List<object>;
                    List<string> effects = new List<string>();
                    foreach (object o in list1)
                    {
                        effects.Add(o.ToString());
                    }
                    goods.Effects = effects;
                    List<object> list = dic2["values"] as List<object>;
                    List<float> values = new List<float>();
                    foreach (object o in list)
                    {
                        // Each value is parsed with float.Parse and passed to MixControl.SetMix as
                        // a float. For example, 0.25 gives 0.25f before mixing.
                        values.Add(MixControl.SetMix( float.Parse( o.ToString()) ));
                    }
                    goods.Values = values;
                    // Keyed by the row's "name". A repeated name reaches Add twice with the same
                    // key.
                    PrirorioDic.invariant["goods"].Add(dic2["name"].ToString(), goods);
                }                                                                                       //数据读取成功！

                Debug.Log("成功");
            }
            else
            {
                Debug.LogError("没有读取到文件:   " + fullPath);
            }
        }
    }
    
    /// <summary>
    /// Row type of the consumables table, keyed by its inherited Name. The loader sets every
    /// property, including the auto-properties, except AdditionalValues.
    /// </summary>
    public class GoodsData : InvariantData, IRelease
    {
        /// <summary>
        /// Holds the value from int.Parse as is, without SetMix.
        /// </summary>
        public int SkillTarAlliance { get; set; }
        public string ModelPath { get; set; }
        public string EffectPath { get; set; }
        #region 字段
        /// <summary>
        /// 物品名
        /// </summary>
        private string goodsName;
        /// <summary>
        /// 描述
        /// </summary>
        private string profile;
        /// <summary>
        /// 类型
        /// </summary>
        private string type;
        /// <summary>
        /// 图标路径
        /// </summary>
        private string icon;
        /// <summary>
        /// 效果列表 对应 数值列表
        /// 血量，生命周期，攻击值，攻击频率
        /// </summary>
        private List<string> effects;
        /// <summary>
        /// 效果原始值列表
        /// </summary>
        private List<float> values;
        /// <summary>
        /// value的实际值 (不显示）
        /// </summary>
        private List<float> additionalValue;

        /// <summary>
        /// 购买费
        /// </summary>
        private int buy;
        /// <summary>
        /// 堆叠
        /// </summary>
        private int stack;
        /// <summary>
        /// CD
        /// </summary>
        private float cd;
        /// <summary>
        /// 特效终点 如：无人机攻击最终 目标点
        /// </summary>
        private float effectR;
        /// <summary>
        /// 使用范围
        /// </summary>
        public float UseR { get; set; }
        /// <summary>
        /// 警戒范围
        /// </summary>
        public float WarnR { get; set; }
        #endregion

        #region 属性
        public float EffectR
        {
            get { return effectR; }
            set { effectR = value; }
        }
        public string GoodsName
        {
            get { return goodsName; }
            set { goodsName = value; }
        }

        public string Profile
        {
            get { return profile; }
            set { profile = value; }
        }
        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        public string Icon
        {
            get { return icon; }
            set { icon = value; }
        }
        public int Buy
        {
            get { return buy; }
            set { buy = value; }
        }
        public int Stack
        {
            get { return stack; }
            set { stack = value; }
        }
        public float Cd
        {
            get { return cd; }
            set { cd = value; }
        }
        public List<string> Effects
        {
            get { return effects; }
            set { effects = value; }
        }
        public List<float> Values
        {
            get { return values; }
            set { values = value; }
        }
        public List<float> AdditionalValues
        {
            get { return additionalValue; }
            set { additionalValue = value; }
        }
        #endregion
    }
}
