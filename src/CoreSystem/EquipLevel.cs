/*
 * Loads each item's level record, an unlock value and an intensify level, into PrirorioDic under
 * "equipLevel", once per run. The encrypted save is used when it exists, and its values are kept
 * as stored. Without it, the bundled JSON array is read and both values are mixed with
 * FileControl.SetMix, so random_factor must already have been restored by FileControl.Init.
 * AtEquip's stat getters read these records, and SetEquipLevelUnlock writes them.
 */
using UnityEngine;
using System.IO;
using CoreSystem;
using MiniJSON;
using System.Collections.Generic;


namespace CoreSystem
{
    public static class EquipLevel
    {
        /// <summary>
        /// Read once when the class is first used, so a later change to
        /// PathManager.equipLevelSourcePath is not seen here.
        /// </summary>
        private static string EquipLevelSourcePath = PathManager.equipLevelSourcePath;

        public static void Init()
        {
            Debug.Log("<color=green>***********初始化EquipLevel***********</color>");
            ReadAcount();
        }

        public static void ReadAcount()
        {
            if (File.Exists(PathManager.encryptPath))
            {
                Debug.Log("读取到加密文件    EquipLevel");
                // The whole save is decrypted again for this table; only its "equipLevel" object
                // is read.
                string decryptedStr = FileControl.DecryptFile(PathManager.encryptPath);
                if (!PrirorioDic.dic.ContainsKey("equipLevel"))
                {
                    PrirorioDic.dic.Add("equipLevel", new Dictionary<string, object>());
                    var decodes = Json.Deserialize(decryptedStr) as Dictionary<string, object>;
                    var dic = decodes["equipLevel"] as Dictionary<string, object>;
                    foreach (string key in dic.Keys)
                    {
                        if (!PrirorioDic.dic["equipLevel"].ContainsKey(key))
                        {
                            // Each saved entry is a JSON string parsed a second time; its keys are
                            // the ones EquipLevelData.ToString writes.
                            var decode = Json.Deserialize(dic[key].ToString()) as Dictionary<string, object>;
                            EquipLevelData equipLevelData = new EquipLevelData();
                            equipLevelData.Name = decode["name"] as string;
                            equipLevelData.Unlock = System.Convert.ToInt32(decode["unlock"]);
                            equipLevelData.Intensify = System.Convert.ToInt32(decode["intensify"].ToString());
                            PrirorioDic.dic["equipLevel"].Add(key, equipLevelData);
                        }
                        else
                        {
                            Debug.Log("!!! 这个子键已经存在" + key);
                        }
                    }
                }
                else
                {
                    Debug.Log("EquipLevel  这个主键已经存在");
                }
            }
            else
            {
                Debug.Log("没有读取到加密文件    EquipLevel");
                Debug.Log("正在读取源文件地址 : " + PathManager.equipLevelSourcePath);
                InitEncryptedFile(EquipLevelSourcePath);
            }
        }

        public static void InitEncryptedFile(string fullPath)
        {
            // Resources.Load returns null for a missing resource, which the else branch logs.
            TextAsset fileData = (TextAsset)Resources.Load(fullPath);
            if (fileData != null)
            {
                string jsonString = fileData.text;
                if (!PrirorioDic.dic.ContainsKey("equipLevel"))
                {
                    PrirorioDic.dic.Add("equipLevel", new Dictionary<string, object>());
                    var decodes = Json.Deserialize(jsonString) as Dictionary<string, object>;
                    // The bundled file holds a JSON array of level objects, while the save holds
                    // an object keyed by entry.
                    var equipLevels = decodes["equipLevel"] as List<object>;
                    foreach (Dictionary<string, object> e in equipLevels)
                    {
                        if (!PrirorioDic.dic["equipLevel"].ContainsKey(e["name"].ToString()))
                        {
                            EquipLevelData equipLevelData = new EquipLevelData();
                            equipLevelData.Name = e["name"].ToString();
                            // SetMix parses the text and computes value * random_factor + 2147;
                            // with a factor of 7, an intensify of "2" is stored as 2 * 7 + 2147 =
                            // 2161.
                            equipLevelData.Intensify = FileControl.SetMix(e["intensify"].ToString());
                            equipLevelData.Unlock = FileControl.SetMix(e["unlock"].ToString());
                            PrirorioDic.dic["equipLevel"].Add(e["name"].ToString(), equipLevelData);
                        }
                        else
                        {
                            // A repeated name keeps the first record and logs an error.
                            Debug.LogError(" !!!!  已经存在这个子键 注意名称冲突:   EquipLevel   ");
                        }
                    }
                }
                else
                {
                    Debug.LogError(" !!!! 字典中已经包含这个最高主键:    EquipLevel   ");
                }
            }
            else
            {
                Debug.LogError("目标文件不存在:" + fullPath);
            }
        }
    }
}
