/*
 * Fills the shared PrirorioDic.dic table under the "section" key with one SectionData per scene
 * entry. Init calls ReadAcount. When a file exists at PathManager.encryptPath, ReadAcount reads
 * it; otherwise it calls InitEncryptedFile, which reads the bundled JSON asset at
 * PathManager.sectionSourcePath. Both readers add the outer "section" entry first and then fill
 * it, so a later call finds the key and loads nothing. Init catches any failure on the save path
 * and rebuilds the table from the bundled asset.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;


namespace CoreSystem
{
    /// <summary>
    /// 场景控制器  
    /// </summary>
    public static class Section
    {

        // 改完源文件后   更改此地址    
        // Assets\Resources\ConfigInitialization\SectionInitial
        private static string sectionSourcePath = PathManager.sectionSourcePath;

        /// <summary>
        /// Only the save path is guarded. An error while reading the bundled asset is not caught
        /// here, whether it is reached from ReadAcount's else branch or from the catch block.
        /// </summary>
        public static void Init()
        {
            Debug.Log("<color=green>***********初始化Section***********</color>");
            try
            {
                ReadAcount();
            }
            catch (System.Exception e)
            {
                // A save that this version cannot read leaves no empty table: the defaults are loaded.
                Debug.LogError("Section 加密文件读取失败 : " + e.Message);
                // InitEncryptedFile does nothing while "section" is present, so the key must be
                // removed first. Without this, the half-filled table from the failed read would
                // stay in place.
                PrirorioDic.dic.Remove("section");
                InitEncryptedFile(sectionSourcePath);
            }
        }

        // 开始读取数据      有加密文件用加密文件   没有用源文件  
        public static void ReadAcount()
        {
            // The existence of the shared save file alone picks this branch, even if the file has
            // no "section" member. In that case the lookup below throws and Init falls back to the
            // defaults.
            if (File.Exists(PathManager.encryptPath))          // 如果存在数据文件
            {
                Debug.Log("读取到加密文件    section");

                string decrypttStr = FileControl.DecryptFile(PathManager.encryptPath);

                // The outer key is added before any parsing. If parsing later throws, Init removes
                // it again and loads the defaults.
                if (!PrirorioDic.dic.ContainsKey("section"))
                {
                    PrirorioDic.dic.Add("section", new Dictionary<string, object>() { });

                    // In the save, "section" maps each entry's key to a JSON string in the shape
                    // SectionData.ToString writes, so each value is parsed a second time below.
                    Dictionary<string, object> decryptedDic = MiniJSON.Json.Deserialize(decrypttStr) as Dictionary<string, object>;
                    // 第一层   文件
                    Dictionary<string, object> tempDic = decryptedDic["section"] as Dictionary<string, object>;

                    foreach (string key in tempDic.Keys)                // 第二层 子键
                    {
                        if (!PrirorioDic.dic["section"].ContainsKey(key))     // 是否包含字典key
                        {
                            // The entry value is JSON text. ToString gives that text back, and a
                            // second Deserialize turns it into the field table read below.
                            Dictionary<string, object> subDic = MiniJSON.Json.Deserialize(tempDic[key].ToString()) as Dictionary<string, object>;       // 子典的属性表   
                            SectionData sectionData = new SectionData();

                            // The string fields use ToString, so a missing key throws
                            // KeyNotFoundException and a JSON null throws NullReferenceException.
                            // Both end in Init's fallback.
                            sectionData.Name = subDic["name"].ToString();
                            sectionData.SectionName = subDic["sectionName"].ToString();
                            sectionData.SectionId = subDic["sectionId"].ToString();
                            sectionData.Type = subDic["type"].ToString();
                            sectionData.ParentName = subDic["parentName"].ToString();
                            sectionData.Profile = subDic["profile"].ToString();
                            sectionData.UnlockProfile = subDic["unlockProfile"].ToString();
                            sectionData.ScenesName = subDic["scenesName"].ToString();
                            sectionData.NextSection = subDic["nextSection"].ToString();
                            // Convert.ToInt32 is used because MiniJSON returns integers as long. A
                            // missing key throws KeyNotFoundException, and Init then loads the
                            // defaults.
                            sectionData.MapId = System.Convert.ToInt32(subDic["mapId"]);
                            sectionData.TalkStart = subDic["talkStart"].ToString();
                            sectionData.TalkEnd = subDic["talkEnd"].ToString();
                            sectionData.Unlock = System.Convert.ToInt32(subDic["unlock"]);
                            sectionData.TaskFulfill = System.Convert.ToInt32(subDic["taskFulfill"]);
                            sectionData.Animation = System.Convert.ToInt32(subDic["animation"]);

                            // MiniJSON returns a JSON array as List<object>, and each element is
                            // copied into a typed list. A member that is not an array gives null
                            // from the as cast, and the foreach then throws, which also reaches
                            // Init's fallback.
                            List<object> unlockCondTypeList = subDic["unlockCondType"] as List<object>;
                            List<string> unlockCondType = new List<string>();
                            foreach (object iterm in unlockCondTypeList)
                            {
                                unlockCondType.Add(iterm.ToString());
                            }
                            sectionData.UnlockCondType = unlockCondType;

                            List<object> unlockCondNameList = subDic["unlockCondName"] as List<object>;
                            List<string> unlockCondName = new List<string>();
                            foreach (object iterm in unlockCondNameList)
                            {
                                unlockCondName.Add(iterm.ToString());
                            }
                            sectionData.UnlockCondName = unlockCondName;

                            List<object> unlockCondValueList = subDic["unlockCondValue"] as List<object>;
                            List<int> unlockCondValue = new List<int>();
                            foreach (object iterm in unlockCondValueList)
                            {
                                // The saved values are already mixed, so they are taken as stored.
                                unlockCondValue.Add(System.Convert.ToInt32(iterm));
                            }
                            sectionData.UnlockCondValue = unlockCondValue;

                            List<object> taskIdList = subDic["taskId"] as List<object>;
                            List<int> taskId = new List<int>();
                            foreach (object iterm in taskIdList)
                            {
                                // Each id goes through its text form, so MiniJSON's long 7 becomes
                                // "7" and then the int 7.
                                taskId.Add(int.Parse(iterm.ToString()));
                            }
                            sectionData.TaskId = taskId;

                            List<object> rewardTypesList = subDic["rewardTypes"] as List<object>;
                            List<string> rewardTypes = new List<string>();
                            foreach (object iterm in rewardTypesList)
                            {
                                rewardTypes.Add(iterm.ToString());
                            }
                            sectionData.RewardTypes = rewardTypes;

                            List<object> rewardValuesList = subDic["rewardValues"] as List<object>;
                            List<string> rewardValues = new List<string>();
                            foreach (object iterm in rewardValuesList)
                            {
                                rewardValues.Add(iterm.ToString());
                            }
                            sectionData.RewardValues = rewardValues;

                            // The entry is stored under the save's own key, not under the "name"
                            // field inside the entry.
                            PrirorioDic.dic["section"].Add(key, sectionData);                                                   //key 子类ID   value=属性
                        }
                        else
                        {
                            Debug.Log("!!! 这个子键已经存在" + key);
                        }
                    }
                }
                else
                {
                    // Reached when an earlier call already filled the table. Nothing is reloaded,
                    // so the values already in memory are kept.
                    Debug.Log("Section  这个主键已经存在");
                }
            }
            else
            {
                Debug.Log("没有读取到加密文件    Section");
                Debug.Log("正在读取源文件地址 : " + PathManager.sectionSourcePath);
                InitEncryptedFile(sectionSourcePath);               // 没有数据文件  读取源文件  
            }
        }
        // 初始化文件 
        //这个是从文件读取的   该Resources目录下的文件  
        public static void InitEncryptedFile(string fullPath)
        {
            // Resources.Load returns null when no asset exists at the path, and the as cast gives
            // null for an asset that is not text. Both cases end in the error log below.
            TextAsset textAsset = Resources.Load(fullPath) as TextAsset;
            if (textAsset != null)      // 如果文件读取成功 
            {
                string str = textAsset.text;

                // Unlike the save path, finding the key here logs an error. The defaults never
                // overwrite a table that is already loaded.
                if (!PrirorioDic.dic.ContainsKey("section"))                                                  // 如果不包含这个大类键
                {
                    PrirorioDic.dic.Add("section", new Dictionary<string, object>() { });            // 创建这个大类的字典  

                    Dictionary<string, object> decryptedDic = MiniJSON.Json.Deserialize(str) as Dictionary<string, object>;       //第一层    读出一个文件 / 文件主键
                    // The bundled layout differs from the save: "section" is an array of already
                    // parsed objects, so no second Deserialize is needed.
                    List<object> tempDic = decryptedDic["section"] as List<object>;                                         // 第二层    读出文件子键列表

                    foreach (object subDic in tempDic)                          // 遍历  子键列表  
                    {

                        // The direct cast throws InvalidCastException if an array element is not a
                        // JSON object.
                        Dictionary<string, object> subDicR = (Dictionary<string, object>)subDic;

                        // Entries are keyed by their "name" field. With a repeated name, the first
                        // entry stays and each later one is only logged.
                        if (!PrirorioDic.dic["section"].ContainsKey(subDicR["name"].ToString()))                 // 如果没有这个子键类
                        {
                            SectionData sectionData = new SectionData();

                            sectionData.Name = subDicR["name"].ToString();
                            sectionData.SectionName = subDicR["sectionName"].ToString();
                            sectionData.SectionId = subDicR["sectionId"].ToString();
                            sectionData.Type = subDicR["type"].ToString();
                            sectionData.ParentName = subDicR["parentName"].ToString();
                            sectionData.Profile = subDicR["profile"].ToString();
                            sectionData.UnlockProfile = subDicR["unlockProfile"].ToString();
                            sectionData.ScenesName = subDicR["scenesName"].ToString();
                            sectionData.NextSection = subDicR["nextSection"].ToString();
                            // int.Parse works on the text form, so a fractional JSON number such
                            // as 1.5 throws FormatException.
                            sectionData.MapId = int.Parse(subDicR["mapId"].ToString());
                            sectionData.TalkStart = subDicR["talkStart"].ToString();
                            sectionData.TalkEnd = subDicR["talkEnd"].ToString();
                            sectionData.Unlock = int.Parse(subDicR["unlock"].ToString());
                            // Both counters start at zero for a new game and are not read from the
                            // asset.
                            sectionData.TaskFulfill = 0;
                            sectionData.Animation = 0;

                            List<object> unlockCondTypeList = subDicR["unlockCondType"] as List<object>;
                            List<string> unlockCondType = new List<string>();
                            foreach (object iterm in unlockCondTypeList)
                            {
                                unlockCondType.Add(iterm.ToString());
                            }
                            sectionData.UnlockCondType = unlockCondType;


                            List<object> unlockCondNameList = subDicR["unlockCondName"] as List<object>;
                            List<string> unlockCondName = new List<string>();
                            foreach (object iterm in unlockCondNameList)
                            {
                                unlockCondName.Add(iterm.ToString());
                            }
                            sectionData.UnlockCondName = unlockCondName;


                            List<object> unlockCondValueList = subDicR["unlockCondValue"] as List<object>;
                            List<int> unlockCondValue = new List<int>();
                            foreach (object iterm in unlockCondValueList)
                            {
                                // The bundled values are plain, so they are mixed here and stored
                                // in the same form as a save holds them.
                                unlockCondValue.Add(MixControl.SetMix(iterm.ToString()));
                            }
                            sectionData.UnlockCondValue = unlockCondValue;


                            List<object> taskIdList = subDicR["taskId"] as List<object>;
                            List<int> taskId = new List<int>();
                            foreach (object iterm in taskIdList)
                            {
                                taskId.Add(int.Parse(iterm.ToString()));
                            }
                            sectionData.TaskId = taskId;

                            List<object> rewardTypesList = subDicR["rewardTypes"] as List<object>;
                            List<string> rewardTypes = new List<string>();
                            foreach (object iterm in rewardTypesList)
                            {
                                rewardTypes.Add(iterm.ToString());
                            }
                            sectionData.RewardTypes = rewardTypes;

                            List<object> rewardValuesList = subDicR["rewardValues"] as List<object>;
                            List<string> rewardValues = new List<string>();
                            foreach (object iterm in rewardValuesList)
                            {
                                rewardValues.Add(iterm.ToString());
                            }
                            sectionData.RewardValues = rewardValues;


                            // The entry is stored under the same name the duplicate check used, so
                            // lookups by name find it.
                            PrirorioDic.dic["section"].Add(subDicR["name"].ToString(), sectionData);                                                   //key 子类ID   value=属性
                        }

                        else                                             // 如果已经包含这个主键  
                        {
                            Debug.LogError(" !!!!  已经存在这个子键 注意名称冲突:   Section   ");

                        }


                    }
                }
                else
                {
                    Debug.LogError(" !!!! 字典中已经包含这个最高主键:    Section   ");
                }


            }
            else {

                // Nothing is added in this case, so "section" stays absent from PrirorioDic.dic.
                Debug.LogError("目标文件不存在:" + fullPath);
            }
        }

    }
}                 
