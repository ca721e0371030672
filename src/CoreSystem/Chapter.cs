/*
 * Loads the chapter table into the shared PrirorioDic under "chapter", once per run. When the
 * encrypted save exists, its "chapter" object is used and every number is taken as stored.
 * Otherwise the bundled JSON array is read: the three difficulty values start fresh, and the
 * unlock and condition numbers are mixed with MixControl.SetMix before they are stored. Both paths
 * build one ChapterData per entry and skip a key that is already present.
 */
using UnityEngine;
using System.IO;
using CoreSystem;
using MiniJSON;
using System.Collections.Generic;

namespace CoreSystem
{
    public static class Chapter
    {
        /// <summary>
        /// Read once when the class is first used, so a later change to
        /// PathManager.chapterSourcePath is not seen here.
        /// </summary>
        private static string chapterSourcePath = PathManager.chapterSourcePath;
        #region Chapter Sys

        public static void Init()
        {
            Debug.Log("<color=green>***********初始化Chapter***********</color>");
            ReadAcount();
        }

        public static void ReadAcount()
        {
            if (File.Exists(PathManager.encryptPath))
            {
                Debug.Log("读取到加密文件    Chapter");
                // The whole save is decrypted again for this table; only its "chapter" object is
                // read.
                string decryptedStr = FileControl.DecryptFile(PathManager.encryptPath);
                if (!PrirorioDic.dic.ContainsKey("chapter"))
                {
                    // The key is registered before parsing, so a parse that throws partway leaves
                    // a partial table that later calls will not reload.
                    PrirorioDic.dic.Add("chapter", new Dictionary<string, object>());
                    var decodes = Json.Deserialize(decryptedStr) as Dictionary<string, object>;
                    var dic = decodes["chapter"] as Dictionary<string, object>;
                    foreach (string key in dic.Keys)
                    {
                        if (!PrirorioDic.dic["chapter"].ContainsKey(key))
                        {
                            // Each saved entry is a JSON string parsed a second time; its keys are
                            // the ones ChapterData.ToString writes.
                            var decode = Json.Deserialize(dic[key].ToString()) as Dictionary<string, object>;
                            ChapterData chapterData = new ChapterData();
                            chapterData.Name = decode["name"].ToString();
                            // Converting through text lets int.Parse accept whatever integer type
                            // the parser returns, as long as it fits in an int.
                            chapterData.Id = int.Parse(decode["id"].ToString());
                            chapterData.ChapterName = decode["chapterName"].ToString();
                            chapterData.Profile = decode["profile"].ToString();
                            chapterData.UnlockProfile = decode["unlockProfile"].ToString();
                            // Convert.ToInt32 throws OverflowException when a stored number is
                            // outside the int range.
                            chapterData.Unlock = System.Convert.ToInt32(decode["unlock"]);
                            chapterData.Normal = System.Convert.ToInt32(decode["normal"]);
                            chapterData.Difficult = System.Convert.ToInt32(decode["difficult"]);
                            chapterData.Expert = System.Convert.ToInt32(decode["expert"]);

                            // The three unlock-condition arrays are copied into typed lists in
                            // their saved order. A missing key throws; a non-array value makes the
                            // as-cast null, and the foreach then throws.
                            var unlockCondTypes = decode["unlockCondType"] as List<object>;
                            var unlockCondTypesList = new List<string>();
                            foreach (object c in unlockCondTypes)
                            {
                                unlockCondTypesList.Add(c.ToString());
                            }
                            chapterData.UnlockCondType = unlockCondTypesList;

                            var unlockCondNames = decode["unlockCondName"] as List<object>;
                            var unlockCondNamesList = new List<string>();
                            foreach (object n in unlockCondNames)
                            {
                                unlockCondNamesList.Add(n.ToString());
                            }
                            chapterData.UnlockCondName = unlockCondNamesList;

                            var unlockCondValues = decode["unlockCondValue"] as List<object>;
                            var unlockCondValuesList = new List<int>();
                            foreach (object v in unlockCondValues)
                            {
                                // Like the fields above, the saved values are already mixed.
                                unlockCondValuesList.Add(System.Convert.ToInt32(v));
                            }
                            chapterData.UnlockCondValue = unlockCondValuesList;

                            PrirorioDic.dic["chapter"].Add(key, chapterData);
                        }
                        else
                        {
                            Debug.Log("!!! 这个子键已经存在" + key);
                        }
                    }
                }
                else
                {
                    Debug.Log("Chapter  这个主键已经存在");
                }
            }
            else
            {
                Debug.Log("没有读取到加密文件    Chapter");
                Debug.Log("正在读取源文件地址 : " + PathManager.chapterSourcePath);
                InitEncryptedFile(chapterSourcePath);
            }
        }


        public static void InitEncryptedFile(string fullPath)
        {
            // Resources.Load takes a path under a Resources folder without its extension and
            // returns null when nothing is found, which the else branch logs.
            TextAsset fileData = (TextAsset)Resources.Load(fullPath);
            if (fileData != null)
            {
                string jsonString = fileData.text;
                if (!PrirorioDic.dic.ContainsKey("chapter"))
                {
                    PrirorioDic.dic.Add("chapter", new Dictionary<string, object>());
                    var decodes = Json.Deserialize(jsonString) as Dictionary<string, object>;
                    // The bundled file holds a JSON array of chapter objects, while the save holds
                    // an object keyed by entry.
                    var chapterData = decodes["chapter"] as List<object>;
                    foreach (Dictionary<string, object> e in chapterData)
                    {
                        if (!PrirorioDic.dic["chapter"].ContainsKey(e["name"].ToString()))
                        {
                            ChapterData data = new ChapterData();

                            data.Name = e["name"].ToString();
                            data.Id = int.Parse(e["id"].ToString());
                            data.ChapterName = e["chapterName"].ToString();
                            data.Profile = e["profile"].ToString();
                            data.UnlockProfile = e["unlockProfile"].ToString();
                            // Only unlock comes from the file; Normal, Difficult and Expert start
                            // at MixControl.SetMix(0) whatever the file holds.
                            data.Unlock = MixControl.SetMix(System.Convert.ToInt32(e["unlock"]));
                            data.Normal = MixControl.SetMix(0);
                            data.Difficult = MixControl.SetMix(0);
                            data.Expert = MixControl.SetMix(0);

                            var unlockCondTypes = e["unlockCondType"] as List<object>;
                            var unlockCondTypesList = new List<string>();
                            foreach (object c in unlockCondTypes)
                            {
                                unlockCondTypesList.Add(c.ToString());
                            }
                            data.UnlockCondType = unlockCondTypesList;

                            var unlockCondNames = e["unlockCondName"] as List<object>;
                            var unlockCondNamesList = new List<string>();
                            foreach (object n in unlockCondNames)
                            {
                                unlockCondNamesList.Add(n.ToString());
                            }
                            data.UnlockCondName = unlockCondNamesList;

                            var unlockCondValues = e["unlockCondValue"] as List<object>;
                            var unlockCondValuesList = new List<int>();
                            foreach (object v in unlockCondValues)
                            {
                                // Condition values are passed as text to MixControl.SetMix and
                                // stored mixed, the same form the save path later reads as is.
                                unlockCondValuesList.Add(MixControl.SetMix(v.ToString()));
                            }
                            data.UnlockCondValue = unlockCondValuesList;

                            PrirorioDic.dic["chapter"].Add(e["name"].ToString(), data);
                        }
                        else
                        {
                            // A repeated name keeps the first chapter and logs an error.
                            Debug.LogError(" !!!!  已经存在这个子键 注意名称冲突:   Chapter   ");
                        }
                    }
                }
                else
                {
                    Debug.LogError(" !!!! 字典中已经包含这个最高主键:    Chapter   ");
                }
            }
            else
            {
                Debug.LogError("目标文件不存在:" + fullPath);
            }
        }
        #endregion
    }
}
