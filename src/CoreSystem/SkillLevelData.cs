/*
 * Holds one skill's enhancement level and writes it as the JSON text SkillLevel.ReadAcount reads
 * back, under "name" and "intensify".
 */
using System.Collections.Generic;
using UnityEngine;


namespace CoreSystem
{
    // 技能等级数据
    [System.Serializable]
    public class SkillLevelData : PrirorioData
    {
        #region  //--------------------属性----------------------
        private int intensify;
        #endregion
        public SkillLevelData()     // 构造方法
        {

        }


        #region  //-------------------------属性--------------------------
        public int Intensify { get => intensify; set => intensify = value; }
        #endregion

        /// <summary>
        /// The level is written as held, so a mixed value is saved in mixed form.
        /// </summary>
        public override string ToString()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("name", Name);
            dic.Add("intensify", Intensify);
            return MiniJSON.Json.Serialize(dic);
        }

    }
}
