/*
 * Loads the equipment table from a bundled JSON resource into PrirorioDic.invariant["equip"], one
 * EquipData per row keyed by its "name". Init builds the path, and AddInvariant reads, parses and
 * copies every field. Scalar stats pass through FileControl.SetMix. The hp, damage and consume
 * arrays become int lists, with each element passed through the same call. EquipInfo holds single
 * hp, damage, aspd and dis values instead of lists, and is not built by the loader.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

namespace CoreSystem
{
    /// <summary>
    /// Loads the fixed equipment table into PrirorioDic.invariant["equip"], keyed by name.
    /// </summary>
    public static class Equip
    {
        /// <summary>
        /// The file name is appended to PathManager.invariantPath with no separator added. The
        /// result is used as a Resources.Load path without extension.
        /// </summary>
        private static string fullPath = PathManager.invariantPath + "equip";
        public static void Init()
        {
            Debug.Log("<color=blue>***********初始化Equip***********</color>");
            AddInvariant(fullPath);
        }
        /// <summary>
        /// 增加不变量
        /// </summary>
        public static void AddInvariant(string fullPath)
        {
            TextAsset ta = Resources.Load(fullPath) as TextAsset;
            if (ta != null)
            {
                string str = ta.text;
                PrirorioDic.invariant.Add("equip", new Dictionary<string, object>());
                Dictionary<string, object> dic = Json.Deserialize(str) as Dictionary<string, object>;
                // The rows must be an array under a top-level "equip" key. If the key is missing,
                // this indexer throws KeyNotFoundException.
                List<object> dicList = dic["equip"] as List<object>;
                foreach (object d in dicList)
                {
                    Dictionary<string, object> dic2 = (Dictionary<string, object>)d;
                    EquipData equipData = new EquipData();
                    equipData.Name = dic2["name"].ToString();
                    equipData.EquipName = dic2["equipName"].ToString();
                    equipData.Profile = dic2["profile"].ToString();
                    equipData.Type = dic2["type"].ToString();
                    // Every string field is required. A missing key throws KeyNotFoundException,
                    // and a JSON null throws NullReferenceException at ToString.
                    equipData.Tag = dic2["tag"].ToString();
                    equipData.Icon = dic2["icon"].ToString();
                    equipData.WeaponPath = dic2["weaponPath"].ToString();
                    // Float stats turn MiniJSON's number into text and back with Convert.ToSingle
                    // before FileControl.SetMix; for example, 0.8 gives 0.8f. numberBullets and
                    // buy instead reach SetMix as strings.
                    equipData.Dis = FileControl.SetMix(Convert.ToSingle(dic2["dis"].ToString()));
                    equipData.Aspd = FileControl.SetMix(Convert.ToSingle(dic2["aspd"].ToString()));
                    equipData.ReboundTime = FileControl.SetMix(Convert.ToSingle(dic2["reboundTime"].ToString()));
                    equipData.NumberBullets = FileControl.SetMix(dic2["numberBullets"].ToString());
                    equipData.Buy = FileControl.SetMix(dic2["buy"].ToString());

                    // hp, damage and consume are copied element by element in file order. Their
                    // lengths are not compared with each other or with any level count. An empty
                    // JSON array gives an empty list, and a non-array value makes the cast null so
                    // the foreach throws.
                    List<object> list = dic2["hp"] as List<object>;
                    List<int> hp = new List<int>();
                    foreach (object o in list)
                    {
                        hp.Add(FileControl.SetMix(o.ToString()));
                    }
                    equipData.Hp = hp;

                    List<object> list1 = dic2["damage"] as List<object>;
                    List<int> damage = new List<int>();
                    foreach (object o in list1)
                    {
                        damage.Add(FileControl.SetMix(o.ToString()));
                    }
                    equipData.Damage = damage;

                    List<object> list2 = dic2["consume"] as List<object>;
                    List<int> consume = new List<int>();
                    foreach (object o in list2)
                    {
                        consume.Add(FileControl.SetMix(o.ToString()));
                    }
                    equipData.Consume = consume;

                    // Keyed by the row's "name", the same value as equipData.Name. A repeated name
                    // reaches Add twice with the same key.
                    PrirorioDic.invariant["equip"].Add(dic2["name"].ToString(), equipData);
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
    /// Row type of the equipment table, keyed by its inherited Name. The scalar numbers hold
    /// FileControl.SetMix results. Hp, Damage and Consume hold one SetMix result per JSON array
    /// element, in file order.
    /// </summary>
    public class EquipData : InvariantData
    {

        #region 字段
        /// <summary>
        /// 装备名
        /// </summary>
        private string equipName;
        /// <summary>
        /// 描述
        /// </summary>
        private string profile;
        /// <summary>
        /// 装备类型
        /// </summary>
        private string type;
        /// <summary>
        /// Filled as text from the JSON "tag" field. The loader gives it no further meaning.
        /// </summary>
        private string tag;
        /// <summary>
        /// 图标路径
        /// </summary>
        private string icon;
        /// <summary>
        /// 武器路径
        /// </summary>
        private string weaponPath;
        /// <summary>
        /// 等级 1-10
        /// 生命值 层级越高越高
        /// </summary>
        private List<int> hp;
        /// <summary>
        /// 等级 1-10
        /// 攻击力 层级越高越高
        /// </summary>
        private List<int> damage;
        /// <summary>
        /// 攻击频率
        /// </summary>
        private float aspd;
        /// <summary>
        /// 攻击距离
        /// </summary>
        private float dis;
        /// <summary>'
        /// 弹射间隔时间
        /// </summary>
        private float reboundTime;
        /// <summary>
        /// 子弹数量
        /// </summary>
        private int numberBullets;
        /// <summary>
        /// 购买费
        /// </summary>
        private int buy;
        /// <summary>
        /// 等级 1-10
        /// 耗能 层级越高越高
        /// </summary>
        private List<int> consume;
        #endregion

        #region 属性

        public string EquipName
        {
            get { return equipName; }
            set { equipName = value; }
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
        public List<int> Hp
        {
            get { return hp; }
            set { hp = value; }
        }
        public List<int> Damage
        {
            get { return damage; }
            set { damage = value; }
        }
        public float Aspd
        {
            get { return aspd; }
            set { aspd = value; }
        }
        public float Dis
        {
            get { return dis; }
            set { dis = value; }
        }
        public int Buy
        {
            get { return buy; }
            set { buy = value; }
        }
        public List<int> Consume
        {
            get { return consume; }
            set { consume = value; }
        }
        public string Tag
        {
            get { return tag; }
            set { tag = value; }
        }
        public string WeaponPath
        {
            get { return weaponPath; }
            set { weaponPath = value; }
        }
        public float ReboundTime
        {
            get { return reboundTime; }
            set { reboundTime = value; }
        }
        public int NumberBullets
        {
            get { return numberBullets; }
            set { numberBullets = value; }
        }
        #endregion
    }
    /// <summary>
    /// Plain holder for single hp, damage, aspd and dis values. It has no base class and no Name,
    /// unlike EquipData, which keeps hp and damage as per-element lists.
    /// </summary>
    public class EquipInfo
    {
        #region 字段

        private int hp;


        private int damage;


        private float aspd;
        /// <summary>
        /// 攻击距离
        /// </summary>
        private float dis;


        #endregion

        #region 属性
        public int Hp
        {
            get { return hp; }
            set { hp = value; }
        }
        public int Damage
        {
            get { return damage; }
            set { damage = value; }
        }
        public float Aspd
        {
            get { return aspd; }
            set { aspd = value; }
        }
        public float Dis
        {
            get { return dis; }
            set { dis = value; }
        }
        #endregion
    }
}
