/*
 * Fills PrirorioDic.dic["achievementUnlock"] with one AchievementUnlockData per achievement. Init
 * calls ReadAcount, which reads the decrypted save at PathManager.encryptPath when that file
 * exists, and otherwise calls InitEncryptedFile on the bundled table in Resources. Both paths add
 * the top key before parsing and skip the whole load when the key is already there. Both store
 * Unlock in mixed form: the save already holds it mixed, and a bundled value is mixed through
 * FileControl.SetMix. AchievementUnlockData.ToString writes each entry as the JSON text that the
 * save path parses back.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;


namespace CoreSystem
{
    /// <summary>
    /// 成就解锁控制器
    /// </summary>
    public static class AchievementUnlock
    {
        /// <summary>
        /// Set once when the class is first used and handed to InitEncryptedFile as a Resources
        /// path, which Resources.Load takes relative to a Resources folder and without an
        /// extension.
        /// </summary>
        private static string achievementUnlockSourcePath = PathManager.achievementUnlockSourcePath;

        /// <summary>
        /// Entry point. It fills the "achievementUnlock" key at most once per run.
        /// </summary>
        public static void Init()
        {
            Debug.Log("<color=green>***********初始化AchievementUnlock***********</color>");
            ReadAcount();
        }

        // 开始读取数据      有加密文件用加密文件   没有用源文件
        public static void ReadAcount()
        {
            // The save wins whenever the file exists; the bundled table is read only when there is
            // no save file at all.
            if (File.Exists(PathManager.encryptPath))
            {
                Debug.Log("读取到加密文件    AchievementUnlock");
                string decrypttStr = FileControl.DecryptFile(PathManager.encryptPath);

                // The top key is added before anything is parsed, so a second call finds it and
                // only logs.
                if (!PrirorioDic.dic.ContainsKey("achievementUnlock"))
                {
                    PrirorioDic.dic.Add("achievementUnlock", new Dictionary<string, object>() { });

                    Dictionary<string, object> decryptedDic = MiniJSON.Json.Deserialize(decrypttStr) as Dictionary<string, object>;
                    // The save keeps an object keyed by achievement; a save without
                    // "achievementUnlock" makes this indexer throw KeyNotFoundException.
                    Dictionary<string, object> tempDic = decryptedDic["achievementUnlock"] as Dictionary<string, object>;

                    foreach (string key in tempDic.Keys)
                    {
                        // Entries are stored under the save's own key, not under the name held
                        // inside the entry.
                        if (!PrirorioDic.dic["achievementUnlock"].ContainsKey(key))
                        {
                            // Each saved entry is nested JSON text written by AchievementUnlockData.ToString.
                            Dictionary<string, object> subDic = MiniJSON.Json.Deserialize(tempDic[key].ToString()) as Dictionary<string, object>;
                            AchievementUnlockData achievementUnlockData = new AchievementUnlockData();

                            achievementUnlockData.Name = subDic["name"] as string;
                            // The saved value is already mixed.
                            achievementUnlockData.Unlock = System.Convert.ToInt32(subDic["unlock"]);

                            PrirorioDic.dic["achievementUnlock"].Add(key, achievementUnlockData);
                        }
                        else
                        {
                            Debug.Log("!!! 这个子键已经存在" + key);
                        }
                    }
                }
                else
                {
                    Debug.Log("AchievementUnlock  这个主键已经存在");
                }
            }
            else
            {
                Debug.Log("没有读取到加密文件    AchievementUnlock");
                Debug.Log("正在读取源文件地址 : " + PathManager.achievementUnlockSourcePath);
                InitEncryptedFile(achievementUnlockSourcePath);
            }
        }

        // 初始化文件   从Resources目录下的源文件读取
        public static void InitEncryptedFile(string fullPath)
        {
            // The cast gives null both for a missing asset and for one that is not a TextAsset,
            // and the else branch logs either case.
            TextAsset textAsset = Resources.Load(fullPath) as TextAsset;
            if (textAsset != null)
            {
                string str = textAsset.text;
                if (!PrirorioDic.dic.ContainsKey("achievementUnlock"))
                {
                    PrirorioDic.dic.Add("achievementUnlock", new Dictionary<string, object>() { });

                    Dictionary<string, object> decryptedDic = MiniJSON.Json.Deserialize(str) as Dictionary<string, object>;
                    // The bundled rows are the achievement table's own, under "achievement".
                    List<object> tempDic = decryptedDic["achievement"] as List<object>;

                    foreach (object subDic in tempDic)
                    {
                        Dictionary<string, object> subDicR = (Dictionary<string, object>)subDic;

                        // Here rows are keyed by their name, so when two rows share a name the
                        // first is kept and the second is only logged as an error.
                        if (!PrirorioDic.dic["achievementUnlock"].ContainsKey(subDicR["name"].ToString()))
                        {
                            AchievementUnlockData achievementUnlockData = new AchievementUnlockData();

                            achievementUnlockData.Name = subDicR["name"].ToString();
                            // The row's unlock value goes through its string form into
                            // FileControl.SetMix, so it ends up mixed like a value read back from
                            // the save.
                            achievementUnlockData.Unlock = FileControl.SetMix(subDicR["unlock"].ToString());

                            PrirorioDic.dic["achievementUnlock"].Add(subDicR["name"].ToString(), achievementUnlockData);
                        }
                        else
                        {
                            Debug.LogError(" !!!!  已经存在这个子键 注意名称冲突:   AchievementUnlock   ");
                        }
                    }
                }
                else
                {
                    Debug.LogError(" !!!! 字典中已经包含这个最高主键:    AchievementUnlock   ");
                }
            }
            else
            {
                Debug.LogError("目标文件不存在:" + fullPath);
            }
        }
    }

    // 成就解锁数据
    [System.Serializable]
    public class AchievementUnlockData : PrirorioData
    {
        private int unlock;

        /// <summary>
        /// 是否解锁 (mixed)
        /// </summary>
        public int Unlock { get => unlock; set => unlock = value; }

        /// <summary>
        /// ToString writes the JSON that AchievementUnlock.ReadAcount parses.
        /// </summary>
        public override string ToString()
        {
            // Unlock is written as it is held, still mixed, which is why ReadAcount stores it
            // without mixing again; a Name of "A" with Unlock 7 gives {"name":"A","unlock":7}.
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("name", Name);
            dic.Add("unlock", Unlock);
            return MiniJSON.Json.Serialize(dic);
        }
    }
}
