/*
 * Holds one chapter's texts, its unlock value, its unlock-condition lists and three per-difficulty
 * values, and writes them out as JSON with the keys Chapter.ReadAcount parses.
 */
using UnityEngine;
using CoreSystem;
using MiniJSON;
using System;
using System.Collections.Generic;


namespace CoreSystem
{
    [Serializable]
    public class ChapterData : PrirorioData
    {
        private string chapterName;
        private string profile;
        private string unlockProfile;
        /// <summary>
        /// Both loaders overwrite unlock, normal, difficult and expert. Those values, like the
        /// condition values, are kept in the mixed form the loaders give them; the field defaults
        /// of 0 are raw zeros.
        /// </summary>
        private int unlock = 0;
        /// <summary>
        /// Each of the three condition lists is null until a loader assigns it, and is filled in
        /// file order.
        /// </summary>
        private List<string> unlockCondType;
        private List<string> unlockCondName;
        private List<int> unlockCondValue;
        private int normal = 0;
        private int difficult = 0;
        private int expert = 0;
        public ChapterData()
        {
        }

        public string ChapterName
        {
            get { return this.chapterName; }
            set { this.chapterName = value; }
        }
        public string Profile
        {
            get { return this.profile; }
            set { this.profile = value; }
        }
        public string UnlockProfile
        {
            get { return this.unlockProfile; }
            set { this.unlockProfile = value; }
        }
        public int Unlock
        {
            get { return this.unlock; }
            set { this.unlock = value; }
        }
        public int Normal
        {
            get { return this.normal; }
            set { this.normal = value; }
        }
        public int Difficult
        {
            get { return this.difficult; }
            set { this.difficult = value; }
        }
        public int Expert
        {
            get { return this.expert; }
            set { this.expert = value; }
        }
        public List<string> UnlockCondType
        {
            get { return this.unlockCondType; }
            set { this.unlockCondType = value; }
        }
        public List<string> UnlockCondName
        {
            get { return this.unlockCondName; }
            set { this.unlockCondName = value; }
        }
        public List<int> UnlockCondValue
        {
            get { return this.unlockCondValue; }
            set { this.unlockCondValue = value; }
        }

        /// <summary>
        /// Lists are written as JSON arrays. Both readers in Chapter parse these keys, so the key
        /// set must stay in step with them.
        /// </summary>
        public override string ToString()
        {
            //将对象转换为json格式
            var strDic = new Dictionary<string, object>();
            strDic.Add("name", this.Name);
            strDic.Add("id", this.Id);
            strDic.Add("chapterName", this.ChapterName);
            strDic.Add("profile", this.Profile);
            strDic.Add("unlockProfile", this.UnlockProfile);
            strDic.Add("unlock", this.Unlock);
            strDic.Add("unlockCondType", this.UnlockCondType);
            strDic.Add("unlockCondName", this.UnlockCondName);
            strDic.Add("unlockCondValue", this.UnlockCondValue);
            strDic.Add("normal", this.Normal);
            strDic.Add("difficult", this.Difficult);
            strDic.Add("expert", this.Expert);
            return Json.Serialize(strDic);
        }
    }

}
