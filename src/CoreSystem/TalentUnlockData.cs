/*
 * Holds one talent's unlock state and current level, and writes them with its name as the JSON
 * text TalentUnlock.ReadAcount parses back under "name", "unlock" and "levelCurrent".
 */
using System.Collections.Generic;
using UnityEngine;


namespace CoreSystem
{
    // 天赋解锁数据
    public class TalentUnlockData : PrirorioData
    {
        #region  //--------------------属性----------------------
        private int unlock;
        private int levelCurrent;
        #endregion


        public TalentUnlockData()     // 构造方法
        {

        }


        #region  //-------------------------属性--------------------------
        public int Unlock { get => unlock; set => unlock = value; }
        public int LevelCurrent { get => levelCurrent; set => levelCurrent = value; }


        #endregion

        /// <summary>
        /// The values are written as held, so mixed ones reach the save in mixed form.
        /// </summary>
        public override string ToString()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("name", Name);
            dic.Add("unlock", Unlock);
            dic.Add("levelCurrent", LevelCurrent);
            return MiniJSON.Json.Serialize(dic);
        }

    }
}
