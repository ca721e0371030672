/*
 * Holds one scene entry and turns it into the JSON text a save stores for it. ToString writes
 * every field under the key names Section.ReadAcount reads back, so renaming a key on only one
 * side breaks the loading of existing saves.
 */
using System.Collections.Generic;
using UnityEngine;


namespace CoreSystem
{
    // 场景数据
    [System.Serializable]
    public class SectionData : PrirorioData
    {

        #region  //--------------------属性----------------------
        /// <summary>
        /// Name is not declared here; it comes from PrirorioData and is written as "name" by
        /// ToString.
        /// </summary>
        private string parentName;          // 父级名称
        private string type;                // 类型
        private string sectionId;           // 场景ID
        private string sectionName;         // 场景名称
        private string profile;             // 介绍

        /// <summary>
        /// Taken from the bundled asset as a plain number, then saved and restored unchanged.
        /// </summary>
        private int unlock;                     // 解锁状态
        private List<string> unlockCondType;    //解锁条件类型  支持 or 
        private List<string> unlockCondName;    //解锁条件名称  支持 or 
        /// <summary>
        /// Holds the values in mixed form. Section mixes them when it loads the bundled asset and
        /// keeps saved values as they are stored.
        /// </summary>
        private List<int> unlockCondValue;      //解锁条件数量  支持 or
        private string unlockProfile;           //  介绍

        /// <summary>
        /// Both load paths fill this with int.Parse on each element's text.
        /// </summary>
        private List<int> taskId;               // 解锁关卡id
        private List<string> rewardTypes;       //奖励类型 

        private List<string> rewardValues;      // 奖励数量

        /// <summary>
        /// Set to 0 for a new game and otherwise restored from the save. Nothing in Section changes
        /// it after loading.
        /// </summary>
        private int taskFulfill;                // 满足解锁关卡的个数

        /// <summary>
        /// Handled the same way as taskFulfill: zero at first, then restored from the save.
        /// </summary>
        private int animation;                  // 播放动画次数

        private int mapId;                       // 当前地图ID
        private string talkStart;                // 前置对话ID
        private string talkEnd;                 // 结束对话ID
        private string scenesName;
        private string nextSection;

        #endregion

        /// <summary>
        /// Leaves every field at its default, so the lists stay null until a loader assigns them.
        /// </summary>
        public SectionData()     // 构造方法
        {

        }


        #region  //-------------------------属性--------------------------
        public string ParentName { get => parentName; set => parentName = value; }
        public string Type { get => type; set => type = value; }
        public string SectionName { get => sectionName; set => sectionName = value; }
        public string Profile { get => profile; set => profile = value; }
        public int Unlock { get => unlock; set => unlock = value; }
        public string UnlockProfile { get => unlockProfile; set => unlockProfile = value; }
        public List<int> TaskId { get => taskId; set => taskId = value; }
        public List<string> RewardTypes { get => rewardTypes; set => rewardTypes = value; }
        public List<string> RewardValues { get => rewardValues; set => rewardValues = value; }
        public int TaskFulfill { get => taskFulfill; set => taskFulfill = value; }
        public int Animation { get => animation; set => animation = value; }
        public int MapId { get => mapId; set => mapId = value; }
        public string TalkEnd { get => talkEnd; set => talkEnd = value; }
        public string TalkStart { get => talkStart; set => talkStart = value; }
        public List<string> UnlockCondType { get => unlockCondType; set => unlockCondType = value; }
        public List<string> UnlockCondName { get => unlockCondName; set => unlockCondName = value; }
        public List<int> UnlockCondValue { get => unlockCondValue; set => unlockCondValue = value; }
        public string ScenesName { get => scenesName; set => scenesName = value; }
        public string NextSection { get => nextSection; set => nextSection = value; }
        public string SectionId { get => sectionId; set => sectionId = value; }

        #endregion


        /// <summary>
        /// The lists are handed to MiniJSON as they are and written as JSON arrays; int fields are
        /// written as numbers. A null string or list is written as JSON null. Section.ReadAcount
        /// cannot read that back: its ToString or foreach throws, and Section.Init then loads the
        /// defaults.
        /// </summary>
        public override string ToString()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("name", Name);
            dic.Add("parentName", ParentName);
            dic.Add("sectionId", SectionId);
            dic.Add("type", Type);
            dic.Add("sectionName", SectionName);
            dic.Add("profile", Profile);
            dic.Add("unlock", Unlock);
            dic.Add("unlockCondType", UnlockCondType);
            dic.Add("unlockCondName", UnlockCondName);
            dic.Add("unlockCondValue", UnlockCondValue);
            dic.Add("unlockProfile", UnlockProfile);
            // Uses the field directly rather than the TaskId property; both give the same list.
            dic.Add("taskId", taskId);
            dic.Add("talkStart", TalkStart);
            dic.Add("talkEnd", TalkEnd);
            dic.Add("rewardTypes", RewardTypes);
            dic.Add("rewardValues", RewardValues);
            dic.Add("taskFulfill", TaskFulfill);
            dic.Add("animation", Animation);
            dic.Add("mapId", MapId);
            dic.Add("scenesName", ScenesName);
            dic.Add("nextSection", NextSection);
            return MiniJSON.Json.Serialize(dic);
        }
    }
}
