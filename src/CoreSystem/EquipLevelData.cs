/*
 * Holds one item's intensify level and unlock value in the mixed form the loaders store, and
 * serializes them with the keys EquipLevel.ReadAcount reads back.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace CoreSystem
{
    [Serializable]
    public class EquipLevelData : PrirorioData
    {
        /// <summary>
        /// AtEquip passes this through MixControl.GetMix and uses the result as an index into
        /// EquipData's Hp and Damage arrays.
        /// </summary>
        private int intensify;
        private int unlock;
        public EquipLevelData()
        {
        }

        public int Intensify
        {
            get { return this.intensify; }
            set { this.intensify = value; }
        }
        public int Unlock
        {
            get { return this.unlock; }
            set { this.unlock = value; }
        }

        public override string ToString()
        {
            //将对象转换为json格式
            var strDic = new Dictionary<string, object>();
            strDic.Add("name", this.Name);
            strDic.Add("intensify", this.Intensify);
            strDic.Add("unlock", this.Unlock);
            return Json.Serialize(strDic);
        }
    }
}
