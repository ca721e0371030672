/*
 * Holds one shop item's two counters and writes them as the JSON text ShopStatistics.ReadAcount
 * parses, under the keys "name", "first" and "shopCount".
 */
using System.Collections.Generic;
using UnityEngine;


namespace CoreSystem
{
    // 商店统计数据
    [System.Serializable]
    public class ShopStatisticsData : PrirorioData
    {
        #region  //------------------属性------------------

        private int first;
        private int shopCount;

        #endregion

        public ShopStatisticsData()     // 构造方法
        {

        }


        #region  //----------------属性----------------

        public int First { get => first; set => first = value; }
        public int ShopCount { get => shopCount; set => shopCount = value; }

        #endregion


        /// <summary>
        /// The values are written as held in memory, so mixed counters reach the save in mixed
        /// form.
        /// </summary>
        public override string ToString()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("name", Name);
            dic.Add("first", First);
            dic.Add("shopCount", ShopCount);
            return MiniJSON.Json.Serialize(dic);
        }
    }
}
