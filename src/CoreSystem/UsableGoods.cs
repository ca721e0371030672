/*
 * Fills PrirorioDic.dic["usableGoods"] with one UsableGoodsData per item the player holds. Init
 * calls ReadAcount, which reads the decrypted save at PathManager.encryptPath when that file
 * exists, and otherwise calls InitEncryptedFile on the bundled list in Resources. Both paths add
 * the top key before parsing and skip the whole load when it is already there. Count is held mixed
 * either way: the save keeps it mixed, and a bundled count is mixed through FileControl.SetMix.
 * UsableGoodsData.ToString writes the JSON text that the save path reads back.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;


namespace CoreSystem
{
    /// <summary>
    /// 玩家拥有的可用物品
    /// </summary>
    public static class UsableGoods
    {
        /// <summary>
        /// Set once when the class is first used; Resources.Load takes it relative to a Resources
        /// folder and without an extension.
        /// </summary>
        private static string usableGoodsSourcePath = PathManager.usableGoodsSourcePath;

        /// <summary>
        /// Entry point. It fills the "usableGoods" key at most once per run.
        /// </summary>
        public static void Init()
        {
            Debug.Log("<color=green>***********初始化UsableGoods***********</color>");
            ReadAcount();
        }

        // 开始读取数据      有加密文件用加密文件   没有用源文件
        public static void ReadAcount()
        {
            // The save is used whenever the file exists; the bundled list is read only when there
            // is no save file.
            if (File.Exists(PathManager.encryptPath))
            {
                Debug.Log("读取到加密文件    UsableGoods");
                string decrypttStr = FileControl.DecryptFile(PathManager.encryptPath);

                // The top key goes in before parsing, so a second call finds it and only logs.
                if (!PrirorioDic.dic.ContainsKey("usableGoods"))
                {
                    PrirorioDic.dic.Add("usableGoods", new Dictionary<string, object>() { });

                    Dictionary<string, object> decryptedDic = MiniJSON.Json.Deserialize(decrypttStr) as Dictionary<string, object>;
                    // A save without a "usableGoods" object makes this indexer throw
                    // KeyNotFoundException.
                    Dictionary<string, object> tempDic = decryptedDic["usableGoods"] as Dictionary<string, object>;

                    foreach (string key in tempDic.Keys)
                    {
                        // Entries are stored under the save's own key, not under the name held
                        // inside each entry.
                        if (!PrirorioDic.dic["usableGoods"].ContainsKey(key))
                        {
                            // Each saved entry is nested JSON text written by UsableGoodsData.ToString.
                            Dictionary<string, object> subDic = MiniJSON.Json.Deserialize(tempDic[key].ToString()) as Dictionary<string, object>;
                            UsableGoodsData usableGoodsData = new UsableGoodsData();

                            usableGoodsData.Name = subDic["name"] as string;
                            // The saved count is already mixed.
                            usableGoodsData.Count = System.Convert.ToInt32(subDic["count"]);

                            PrirorioDic.dic["usableGoods"].Add(key, usableGoodsData);
                        }
                        else
                        {
                            Debug.Log("!!! 这个子键已经存在" + key);
                        }
                    }
                }
                else
                {
                    Debug.Log("UsableGoods  这个主键已经存在");
                }
            }
            else
            {
                Debug.Log("没有读取到加密文件    UsableGoods");
                Debug.Log("正在读取源文件地址 : " + PathManager.usableGoodsSourcePath);
                InitEncryptedFile(usableGoodsSourcePath);
            }
        }

        // 初始化文件   从Resources目录下的源文件读取
        public static void InitEncryptedFile(string fullPath)
        {
            // The cast gives null for a missing asset or one that is not a TextAsset, and the else
            // branch logs both.
            TextAsset textAsset = Resources.Load(fullPath) as TextAsset;
            if (textAsset != null)
            {
                string str = textAsset.text;
                if (!PrirorioDic.dic.ContainsKey("usableGoods"))
                {
                    PrirorioDic.dic.Add("usableGoods", new Dictionary<string, object>() { });

                    Dictionary<string, object> decryptedDic = MiniJSON.Json.Deserialize(str) as Dictionary<string, object>;
                    // Unlike the achievement fallback, the bundled list sits under the same
                    // "usableGoods" key as the save.
                    List<object> tempDic = decryptedDic["usableGoods"] as List<object>;

                    foreach (object subDic in tempDic)
                    {
                        Dictionary<string, object> subDicR = (Dictionary<string, object>)subDic;

                        // Keyed by name here, so the first row with a given name wins and any
                        // later row with that name is only logged as an error.
                        if (!PrirorioDic.dic["usableGoods"].ContainsKey(subDicR["name"].ToString()))
                        {
                            UsableGoodsData usableGoodsData = new UsableGoodsData();

                            usableGoodsData.Name = subDicR["name"].ToString();
                            // The count goes through its string form into FileControl.SetMix, so
                            // it is held mixed just like a count read from the save.
                            usableGoodsData.Count = FileControl.SetMix(subDicR["count"].ToString());

                            PrirorioDic.dic["usableGoods"].Add(subDicR["name"].ToString(), usableGoodsData);
                        }
                        else
                        {
                            Debug.LogError(" !!!!  已经存在这个子键 注意名称冲突:   UsableGoods   ");
                        }
                    }
                }
                else
                {
                    Debug.LogError(" !!!! 字典中已经包含这个最高主键:    UsableGoods   ");
                }
            }
            else
            {
                Debug.LogError("目标文件不存在:" + fullPath);
            }
        }
    }

    // 可用物品数据
    [System.Serializable]
    public class UsableGoodsData : PrirorioData
    {
        private int count;

        /// <summary>
        /// 拥有数量 (mixed)
        /// </summary>
        public int Count { get => count; set => count = value; }

        /// <summary>
        /// ToString writes the JSON that UsableGoods.ReadAcount parses.
        /// </summary>
        public override string ToString()
        {
            // Count is written as held, still mixed; a Name of "B" with Count 12 gives
            // {"name":"B","count":12}, which ReadAcount stores without mixing again.
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("name", Name);
            dic.Add("count", Count);
            return MiniJSON.Json.Serialize(dic);
        }
    }
}
