/*
 * Holds the game's shared data stores and the helpers that read, update and persist them. dic
 * keeps saveable records and values, statisticsDic keeps counters stored through SetMix, and
 * invariant keeps the tables loaded from Resources, which SaveEncryptFile does not write. Lookups
 * index the dictionaries directly and throw on missing keys. The Save helpers replace values in
 * dic, while the statistics helpers create missing entries as they go.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

namespace CoreSystem
{
    public static class PrirorioDic
    {
        /// <summary>
        /// 大字典
        /// </summary>
        public static Dictionary<string, Dictionary<string, object>> dic = new Dictionary<string, Dictionary<string, object>>();
        /// <summary>
        /// 统计字典dic
        /// </summary>
        public static Dictionary<string, Dictionary<string, int>> statisticsDic = new Dictionary<string, Dictionary<string, int>>();
        /// <summary>
        /// 定制字典
        /// </summary>
        public static Dictionary<string, Dictionary<string, object>> invariant = new Dictionary<string, Dictionary<string, object>>();
        /// <summary>
        /// 玩家
        /// </summary>
        public static PlayerData player { get { return Player.player; } set { Player.player = value; } }

        /// <summary>
        /// 获取数据
        /// </summary>
        public static PrirorioData GetData(string keyName, string valueName)
        {

            // Throws KeyNotFoundException if either key is missing; gives null if the stored entry
            // is not a PrirorioData.
            return dic[keyName][valueName] as PrirorioData;

        }

        /// <summary>
        /// 获取一类的所有的数据
        /// </summary>
        public static PrirorioData[] GetAllData(string keyName)
        {

            // Slots follow the dictionary's enumeration order; entries that are not PrirorioData
            // stay null, and a missing keyName throws KeyNotFoundException.
            PrirorioData[] datas = new PrirorioData[dic[keyName].Count];
            int index = 0;

            foreach (var item in dic[keyName])
            {
                datas[index] = dic[keyName][item.Key] as PrirorioData;
                index++;
            }

            return datas;

        }

        /// <summary>
        /// 获取定制数据
        /// </summary>
        public static InvariantData GetInvariantData(string keyName, string valueName)
        {

            // Same rules as GetData, applied to the Resources tables held in invariant.
            return invariant[keyName][valueName] as InvariantData;

        }

        /// <summary>
        /// 获取定制数据
        /// </summary>
        public static InvariantData[] GetAllInvariantDataData(string keyName)
        {

            // Mirrors GetAllData for invariant tables, with the same ordering and the same null
            // slots.
            InvariantData[] datas = new InvariantData[invariant[keyName].Count];
            int index = 0;

            foreach (var item in invariant[keyName])
            {
                datas[index] = invariant[keyName][item.Key] as InvariantData;
                index++;
            }

            return datas;

        }

        /// <summary>
        /// 获得定制升级
        /// </summary>
        public static HeroUpgradeData GetHeroData(int id)
        {
            // id counts from 1, so id 1 picks GointoHeroes[0], and that name is looked up in
            // dic["hero"]. An id of 0 or past the end of the list throws
            // ArgumentOutOfRangeException.
            HeroData heroData = GetData("hero", player.GointoHeroes[id - 1]) as HeroData;
            // The hero's Type names an invariant table, and the unmixed Level written as decimal
            // text is the row key, so a level that unmixes to 3 reads row "3". A null heroData
            // throws NullReferenceException.
            return GetInvariantData(heroData.Type, FileControl.GetUnMix(heroData.Level).ToString()) as HeroUpgradeData;
        }

        /// <summary>
        /// 保存加密数据
        /// </summary>
        public static void SaveEncryptData(string keyName, string valueName, int value)
        {
            // Only a sub-key that already stands under keyName is written.
            if (dic.ContainsKey(keyName) && dic[keyName].ContainsKey(valueName))
            {

                // The stored object is replaced by the int that SetMix returns, whatever type it
                // held before; the log shows the plain value.
                dic[keyName][valueName] = FileControl.SetMix(value);
                Debug.Log("已保存这个值:   " + value);

            }
            else
            {

                Debug.Log("在大字典中没有找到这个子键:   " + valueName);

            }
        }

        /// <summary>
        /// 保存加密数据
        /// </summary>
        public static void SaveEncryptData(string keyName, string valueName, string value)
        {
            if (dic.ContainsKey(keyName) && dic[keyName].ContainsKey(valueName))
            {

                // SetMix turns the text into an int, so a string argument is stored in dic as a
                // number.
                dic[keyName][valueName] = FileControl.SetMix(value);
                Debug.Log("已保存这个值:   " + value);

            }
            else
            {

                Debug.Log("在大字典中没有找到这个子键:   " + valueName);

            }
        }

        /// <summary>
        /// 保存加密数据
        /// </summary>
        public static void SaveEncryptData(string keyName, string valueName, float value)
        {
            if (dic.ContainsKey(keyName) && dic[keyName].ContainsKey(valueName))
            {

                // Stores the float that SetMix returns.
                dic[keyName][valueName] = FileControl.SetMix(value);
                Debug.Log("已保存这个值:   " + value);

            }
            else
            {

                Debug.Log("在大字典中没有找到这个子键:   " + valueName);

            }
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        public static void SaveInt(string keyName, string valueName, int value)
        {
            if (dic.ContainsKey(keyName) && dic[keyName].ContainsKey(valueName))
            {

                // Same effect as the int overload of SaveEncryptData.
                dic[keyName][valueName] = FileControl.SetMix(value);
                Debug.Log("已保存这个值:   " + value);

            }
            else
            {
                Debug.Log("在大字典中没有找到这个子键:   " + valueName);
            }
        }

        /// <summary>
        /// 保存账户
        /// </summary>
        public static void SaveEncryptFile()
        {
            Debug.Log("<color=green>***********保存加密文件***********</color>");
            Debug.Log("加密文件地址:   " + PathManager.encryptPath);
            // PlayerData entries are written as their ToString JSON text, which is why ReadAcount
            // parses each one a second time; the whole text is then encrypted in one piece.
            string allData = Json.Serialize(dic);
            FileControl.EncryptFile(PathManager.encryptPath, allData);

            Debug.Log("<color=yellow>***********保存成就统计***********</color>");
            Debug.Log("加密文件地址:   " + PathManager.statisticsPath);
            string statisticsAllData = Json.Serialize(statisticsDic);
            // The counters go to a second file in the same call, so dic and statisticsDic are
            // always saved together.
            FileControl.EncryptFile(PathManager.statisticsPath, statisticsAllData);

        }

        /// <summary>
        /// 判断大字典中是否存在这个主键或子键
        /// </summary>
        public static bool LookDic(string name)
        {

            //遍历大字典keys
            foreach (string key in dic.Keys)
            {
                //当传过来的名字不是key名
                if (key != name)
                {

                    //遍历该key下的key
                    foreach (string key2 in dic[key].Keys)
                    {
                        //key2与传过来的名字相同时
                        if (key2 == name)
                        {
                            // A sub-key match under any top-level key counts, such as "player"
                            // under "player" or a hero name under "hero".
                            return true;
                        }
                    }
                }
                else
                {
                    return true;
                }
            }

            // Reached only when no top-level key and no sub-key equals name; an empty dic returns
            // false at once.
            return false;
        }

        /// <summary>
        /// 返回key名
        /// </summary>
        public static string KeyName(string name)
        {

            //遍历大字典keys
            foreach (string key in dic.Keys)
            {
                //当传过来的名字是key名
                if (key == name)
                {
                    // The top-level key is checked before its sub-keys, so a name that is both
                    // returns itself. Otherwise the first owning key in enumeration order is
                    // returned.
                    return key;
                }


                //遍历该key下的key
                foreach (string key2 in dic[key].Keys)
                {
                    //key2与传过来的名字相同时
                    if (key2 == name)
                    {
                        return key;
                    }
                }
            }

            Debug.Log(" 没有在字典中找到这个名字的 主键 " + name);
            // Returns null when nothing matches, so callers must check before using the result as
            // a key.
            return null;

        }

        /// <summary>
        /// 判断字典中是否存在 相同的 子键
        /// 成就解锁时用到
        /// </summary>
        public static bool LookStatisticsDic(string name)
        {

            foreach (string keyName in statisticsDic.Keys)
            {

                if (keyName != name)
                {

                    foreach (string valueName in statisticsDic[keyName].Keys)
                    {
                        if (valueName == name)
                        {
                            // The same two-level search as LookDic: a match as a category or as an
                            // entry under any category returns true.
                            return true;
                        }
                    }

                }
                else
                {
                    return true;
                }
            }

            return false;


        }

        //确定 statisticsDic 是否包含特定的键
        public static bool ContainsKey(string keyName)
        {
            if (statisticsDic.ContainsKey(keyName))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //确定 statisticsDic 是否包含特定的键
        public static bool ContainsKey(string keyName, string valueName)
        {

            // Checking the category first keeps the indexer below from throwing on a missing
            // keyName.
            if (!ContainsKey(keyName))
            {
                return false;
            }

            if (statisticsDic[keyName].ContainsKey(valueName))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 添加统计值
        /// </summary>
        static void SaveValue(string keyName, string valueName, int value)
        {

            // GetStatisticsValue creates a missing entry as mixed 0 and returns the plain value,
            // so the sum is made in plain form before mixing: a stored 4 plus 3 stores SetMix(7).
            int thisSaveValue = GetStatisticsValue(keyName, valueName);
            statisticsDic[keyName][valueName] = (thisSaveValue + value).SetMix();

        }
        public static void SaveStatisticsValue(string keyName, string valueName, int value)
        {

            // This sets rather than adds: the entry becomes SetMix(value) whether or not it
            // existed, and the category is created if needed.
            if (!ContainsKey(keyName))
            {
                /// 添加key
                statisticsDic.Add(keyName, new Dictionary<string, int>());
            }

            if (!ContainsKey(keyName, valueName))
            {
                /// 添加 valuName 和 value
                statisticsDic[keyName].Add(valueName, value.SetMix());
            }
            else
            {
                statisticsDic[keyName][valueName] = value.SetMix();
            }



        }
        public static void AddStatisticsValue(string keyName, string valueName, int value)
        {

            if (!ContainsKey(keyName))
            {
                /// 添加key
                statisticsDic.Add(keyName, new Dictionary<string, int>());
            }

            if (!ContainsKey(keyName, valueName))
            {
                /// 添加 valuName 值为0
                statisticsDic[keyName].Add(valueName, 0.SetMix());

            }

            // Adds to the current total, so a negative value lowers it.
            SaveValue(keyName, valueName, value);

        }


        /// <summary>
        /// Reading has side effects: a missing category or entry is created, the entry as mixed 0,
        /// and the next SaveEncryptFile writes it.
        /// </summary>
        public static int GetStatisticsValue(string keyName, string valueName)
        {


            //键名没找到
            if (!ContainsKey(keyName))
            {
                /// 添加key
                statisticsDic.Add(keyName, new Dictionary<string, int>());
            }

            //键值没找到
            if (!ContainsKey(keyName, valueName))
            {
                /// 添加 valuName 值为0
                statisticsDic[keyName].Add(valueName, 0.SetMix());
                return 0;
            }

            // Entries are stored mixed, so the plain count is returned through GetMix.
            return statisticsDic[keyName][valueName].GetMix();

        }

        /// <summary>
        /// 暂停开始
        /// </summary>
        public static void TimeScale(bool isPause)
        {
            if (isPause)
            {
                // At 0, Unity stops scaled time, so Time.deltaTime is 0 and FixedUpdate stops
                // running, while unscaled time keeps going.
                Time.timeScale = 0;
                Debug.Log("暂停游戏");
            }
            else
            {
                // Resuming always sets 1, so an earlier scale other than 1 is not restored.
                Time.timeScale = 1;
                Debug.Log("开始游戏");
            }

        }

    }
}
