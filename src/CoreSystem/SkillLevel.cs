/*
 * Loads one enhancement level per skill name into PrirorioDic.dic under "skillLevel". ReadAcount
 * uses the encrypted save when PathManager.encryptPath exists; otherwise InitEncryptedFile reads
 * the bundled asset. Both add the outer key before parsing and skip all work when it already
 * exists. Errors are not caught, so a save lacking "skillLevel" throws out of Init and leaves an
 * empty table registered.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;


namespace CoreSystem
{
    /// <summary>
    /// 技能等级控制器
    /// </summary>
    public static class SkillLevel
    {
        //=====================================   具体使用了修改读取源文件地址之外的内容 除非必需  ===========================================
        //    改完源文件后   更改此地址
        private static string SkillLevelSourcePath = PathManager.skillLevelSourcePath;

        public static void Init()
        {
            Debug.Log("<color=green>***********初始化SkillLevel***********</color>");
            ReadAcount();
        }

        // 开始读取数据      有加密文件用加密文件   没有用源文件  
        public static void ReadAcount()
        {
            // The existence of the save alone decides the branch. Unlike the other branch, this
            // path writes no log.
            if (File.Exists(PathManager.encryptPath))          // 如果存在数据文件
            {
                string decrypttStr = FileControl.DecryptFile(PathManager.encryptPath);

                if (!PrirorioDic.dic.ContainsKey("skillLevel"))
                {
                    PrirorioDic.dic.Add("skillLevel", new Dictionary<string, object>() { });

                    Dictionary<string, object> decryptedDic = MiniJSON.Json.Deserialize(decrypttStr) as Dictionary<string, object>;
                    // 第一层   文件
                    Dictionary<string, object> tempDic = decryptedDic["skillLevel"] as Dictionary<string, object>;

                    foreach (string key in tempDic.Keys)                // 第二层 子键
                    {
                        if (!PrirorioDic.dic["skillLevel"].ContainsKey(key))     // 是否包含字典key
                        {
                            Dictionary<string, object> subDic = MiniJSON.Json.Deserialize(tempDic[key].ToString()) as Dictionary<string, object>;       // 子典的属性表   
                            SkillLevelData skillLevelData = new SkillLevelData();

                            // A "name" that is not a string gives null with as string. The entry
                            // is still stored under its member key, so lookups by key work.
                            skillLevelData.Name = subDic["name"] as string;
                            // The level goes through its text form, so the long 3 gives "3" and
                            // then 3. It is taken as stored, without SetMix.
                            skillLevelData.Intensify = System.Convert.ToInt32(subDic["intensify"].ToString());

                            PrirorioDic.dic["skillLevel"].Add(key, skillLevelData);                                                   //key 子类ID   value=属性
                        }
                        else
                        {
                            Debug.Log("!!! 这个子键已经存在" + key);
                        }
                    }
                }
                else
                {
                    Debug.Log("SkillLevel  这个主键已经存在");
                }
            }
            else
            {
                Debug.Log("没有读取到加密文件    SkillLevel");
                Debug.Log("正在读取源文件地址 : " + PathManager.skillLevelSourcePath);
                InitEncryptedFile(SkillLevelSourcePath);               // 没有数据文件  读取源文件  
            }
        }
        // 初始化文件 
        //这个是从文件读取的   该Resources目录下的文件  
        public static void InitEncryptedFile(string fullPath)
        {
            TextAsset textAsset = Resources.Load(fullPath) as TextAsset;
            if (textAsset != null)      // 如果文件读取成功 
            {
                string str = textAsset.text;

                if (!PrirorioDic.dic.ContainsKey("skillLevel"))                                                  // 如果不包含这个大类键
                {
                    PrirorioDic.dic.Add("skillLevel", new Dictionary<string, object>() { });            // 创建这个大类的字典  

                    Dictionary<string, object> decryptedDic = MiniJSON.Json.Deserialize(str) as Dictionary<string, object>;       //第一层    读出一个文件 / 文件主键
                    // The bundled list is under "skill", a different key from the save's
                    // "skillLevel".
                    List<object> tempDic = decryptedDic["skill"] as List<object>;                                         // 第二层    读出文件子键列表

                    foreach (object subDic in tempDic)                          // 遍历  子键列表  
                    {

                        Dictionary<string, object> subDicR = (Dictionary<string, object>)subDic;

                        // Entries are keyed by "name". A repeated name keeps the first entry and
                        // logs an error.
                        if (!PrirorioDic.dic["skillLevel"].ContainsKey(subDicR["name"].ToString()))                 // 如果没有这个子键类
                        {

                            SkillLevelData skillLevelData = new SkillLevelData();

                            skillLevelData.Name = subDicR["name"].ToString();
                            // The asset's plain level is mixed with FileControl.SetMix before it
                            // is stored.
                            skillLevelData.Intensify = FileControl.SetMix(subDicR["intensify"].ToString());

                            PrirorioDic.dic["skillLevel"].Add(subDicR["name"].ToString(), skillLevelData);                                                   //key 子类ID   value=属性
                        }

                        else                                             // 如果已经包含这个主键  
                        {
                            Debug.LogError(" !!!!  已经存在这个子键 注意名称冲突:   SkillLevel   ");

                        }


                    }
                }
                else
                {
                    // Logged when a save or an earlier call already built the table; nothing is
                    // replaced.
                    Debug.LogError(" !!!! 字典中已经包含这个最高主键:    SkillLevel   ");
                }
            }
            else
            {

                // Nothing is registered when the asset cannot be loaded.
                Debug.LogError("目标文件不存在:" + fullPath);
            }
        }

    }
}
