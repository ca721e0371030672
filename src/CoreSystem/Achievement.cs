/*
 * Reads a bundled JSON text resource of achievement rows and turns each row into an
 * AchievementData object, stored in PrirorioDic.invariant["achievement"] under the row's "name"
 * string. Init builds the resource path and hands it to AddInvariant, which loads the resource
 * with Resources.Load, parses it with MiniJSON and copies every field of each row into a new
 * AchievementData. Target, award and unlock condition numbers pass through MixControl.SetMix
 * before they are stored, while text fields keep their ToString form. A second call reaches
 * PrirorioDic.invariant.Add with the "achievement" key already present.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

namespace CoreSystem
{
    /// <summary>
    /// Loads the fixed achievement table into PrirorioDic.invariant["achievement"], keyed by name.
    /// </summary>
    public static class Achievement
    {
        /// <summary>
        /// The file name is appended to PathManager.invariantPath with no separator added here.
        /// Resources.Load takes this as a path relative to a Resources folder, without extension.
        /// </summary>
        private static string fullPath = PathManager.invariantPath + "achievement";

        /// <summary>
        /// Public entry point. AddInvariant can also be called directly with another path, but it
        /// always registers the rows under the "achievement" key.
        /// </summary>
        public static void Init()
        {
            Debug.Log("<color=blue>***********初始化Achievement***********</color>");
            AddInvariant(fullPath);
        }
        /// <summary>
        /// 增加不变量
        /// </summary>
        public static void AddInvariant(string fullPath)
        {
            // The "as TextAsset" cast gives null both when nothing is found and when the asset at
            // that path is another type, and both cases take the error branch.
            TextAsset ta = Resources.Load(fullPath) as TextAsset;
            if (ta != null)
            {
                string str = ta.text;
                // The empty table is registered before the JSON is parsed. If parsing or any row
                // throws, the key stays registered and holds only the rows added before the
                // failure.
                PrirorioDic.invariant.Add("achievement", new Dictionary<string, object>());
                // MiniJSON gives objects as Dictionary<string, object>, arrays as List<object> and
                // whole numbers as long. A top-level value that is not a JSON object makes this
                // cast give null.
                Dictionary<string, object> dic = Json.Deserialize(str) as Dictionary<string, object>;
                // The rows must be an array under an "achievement" key. A missing key throws
                // KeyNotFoundException. A value that is not an array makes the cast give null, and
                // the foreach then throws.
                List<object> dicList = dic["achievement"] as List<object>;
                foreach (object d in dicList)
                {
                    // This is a direct cast rather than "as", so a row that is not a JSON object
                    // throws InvalidCastException here.
                    Dictionary<string, object> dic2 = (Dictionary<string, object>)d;
                    AchievementData achievementData = new AchievementData();
                    // Every field is read through the indexer and ToString, so no field is
                    // optional. A missing key throws KeyNotFoundException, and a JSON null throws
                    // NullReferenceException.
                    achievementData.Name = dic2["name"].ToString();
                    achievementData.AchievementName = dic2["achievementName"].ToString();
                    achievementData.Profile = dic2["profile"].ToString();
                    achievementData.Icon = dic2["icon"].ToString();
                    achievementData.UnlockProfile = dic2["unlockProfile"].ToString();
                    achievementData.AwardIcon = dic2["awardIcon"].ToString();

                    achievementData.TargetType = dic2["targetType"].ToString();
                    achievementData.TargetName = dic2["targetName"].ToString();
                    // Convert.ToInt32 turns MiniJSON's long into an int, and the int then goes
                    // through MixControl.SetMix. For example, 10 stays 10, a value outside the int
                    // range throws OverflowException, and a fractional 2.5 (a double) rounds to
                    // even, giving 2.
                    achievementData.TargetValue = MixControl.SetMix(Convert.ToInt32(dic2["targetValue"]));

                    achievementData.AwardType = dic2["awardType"].ToString();
                    achievementData.AwardName = dic2["awardName"].ToString();
                    achievementData.AwardValue = MixControl.SetMix(Convert.ToInt32(dic2["awardValue"]));

                    // The three unlock lists are copied element by element. Nothing here compares
                    // their lengths.
                    List<object> list1 = dic2["unlockCondType"] as List<object>;
                    List<string> unlockCondType = new List<string>();
                    foreach (object o in list1)
                    {
                        unlockCondType.Add(o.ToString());
                    }
                    achievementData.UnlockCondType = unlockCondType;

                    List<object> list2 = dic2["unlockCondName"] as List<object>;
                    List<string> unlockCondName = new List<string>();
                    foreach (object o in list2)
                    {
                        unlockCondName.Add(o.ToString());
                    }
                    achievementData.UnlockCondName = unlockCondName;

                    List<object> list3 = dic2["unlockCondValue"] as List<object>;
                    List<int> unlockCondValue = new List<int>();
                    foreach (object o in list3)
                    {
                        // Unlike TargetValue and AwardValue, these values reach MixControl.SetMix
                        // as strings through ToString, with no Convert.ToInt32 step.
                        unlockCondValue.Add(MixControl.SetMix(o.ToString()));
                    }
                    achievementData.UnlockCondValue = unlockCondValue;

                    // The key is the same "name" value as achievementData.Name. A repeated name
                    // reaches Add a second time with the same key, because there is no ContainsKey
                    // check like the one in Hero.
                    PrirorioDic.invariant["achievement"].Add(dic2["name"].ToString(), achievementData);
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
    /// Row type of the achievement table. Name, inherited from InvariantData, is the key the loader
    /// stores it under. TargetValue, AwardValue and each UnlockCondValue element hold what
    /// MixControl.SetMix returned during loading, not the raw JSON number. The properties are plain
    /// get/set pairs with no checks.
    /// </summary>
    public class AchievementData : InvariantData
    {

        #region 字段
        /// <summary>
        /// 成就名称
        /// </summary>
        private string achievementName;
        /// <summary>
        /// 说明
        /// </summary>
        private string profile;
        /// <summary>
        /// 图标
        /// </summary>
        private string icon;
        /// <summary>
        /// 解锁描述
        /// </summary>
        private string unlockProfile;
        /// <summary>
        /// 目标类型
        /// </summary>
        private string targetType;
        /// <summary>
        /// 目标链接对象名称
        /// </summary>
        private string targetName;
        /// <summary>
        /// 目标值
        /// </summary>
        private int targetValue;
        /// <summary>
        /// 解锁条件类型列表
        /// </summary>
        private List<string> unlockCondType;
        /// <summary>
        /// 解锁条件名称列表
        /// </summary>
        private List<string> unlockCondName;
        /// <summary>
        /// 解锁条件值列表 要加密 
        /// </summary>
        private List<int> unlockCondValue;
        /// <summary>
        /// 奖励图标路径
        /// </summary>
        private string awardIcon;
        /// <summary>
        /// 完成奖励类型
        /// </summary>
        private string awardType;
        /// <summary>
        /// 完成奖励名称
        /// </summary>
        private string awardName;
        /// <summary>
        /// 完成奖励值 要加密
        /// </summary>
        private int awardValue;
        #endregion

        #region 属性
        public string AchievementName
        {
            get { return achievementName; }
            set { achievementName = value; }
        }
        public string Profile
        {
            get { return profile; }
            set { profile = value; }
        }

        public string Icon
        {
            get { return icon; }
            set { icon = value; }
        }
        public string UnlockProfile
        {
            get { return unlockProfile; }
            set { unlockProfile = value; }
        }
        public List<string> UnlockCondType
        {
            get { return unlockCondType; }
            set { unlockCondType = value; }
        }
        public List<string> UnlockCondName
        {
            get { return unlockCondName; }
            set { unlockCondName = value; }
        }
        public List<int> UnlockCondValue
        {
            get { return unlockCondValue; }
            set { unlockCondValue = value; }
        }
        public string AwardIcon
        {
            get { return awardIcon; }
            set { awardIcon = value; }
        }
        public string AwardType
        {
            get { return awardType; }
            set { awardType = value; }
        }
        public string AwardName
        {
            get { return awardName; }
            set { awardName = value; }
        }
        public int AwardValue
        {
            get { return awardValue; }
            set { awardValue = value; }
        }
        public string TargetType
        {
            get { return targetType; }
            set { targetType = value; }
        }
        public string TargetName
        {
            get { return targetName; }
            set { targetName = value; }
        }
        public int TargetValue
        {
            get { return targetValue; }
            set { targetValue = value; }
        }

        #endregion

    }
}
