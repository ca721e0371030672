/*
 * Loads the per-item shop counters into PrirorioDic.dic under "shopStatistics", one
 * ShopStatisticsData per item name. Init calls ReadAcount. ReadAcount reads the encrypted save
 * when PathManager.encryptPath exists; otherwise it calls InitEncryptedFile with the bundled
 * asset. Each reader adds the outer key before parsing and does nothing if the key is already
 * there. No exception is caught, so a save without a "shopStatistics" member throws out of Init
 * and leaves the empty outer table registered.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;


namespace CoreSystem
{
    /// <summary>
    /// 商店商品统计控制脚本  
    /// </summary>
    public static class ShopStatistics
    {

        //=====================================   具体使用了修改读取源文件地址之外的内容 除非必需  ===========================================
        // =======改完源文件后   更改此地址    
        // Assets\Resources\ConfigInitialization\ShopStatisticsInitial
        private static string shopStatisticsSourcePath = PathManager.shopStatisticsSourcePath;


        public static void Init()
        {
            Debug.Log("<color=green>***********初始化ShopStatistics***********</color>");
            ReadAcount();
        }

        // 开始读取数据      有加密文件用加密文件   没有用源文件  
        public static void ReadAcount()
        {
            // The existence of the file alone picks this branch. The same save file also holds the
            // other tables.
            if (File.Exists(PathManager.encryptPath))          // 如果存在数据文件
            {
                Debug.Log("读取到加密文件    ShopStatistics");

                string decrypttStr = FileControl.DecryptFile(PathManager.encryptPath);

                if (!PrirorioDic.dic.ContainsKey("shopStatistics"))
                {
                    PrirorioDic.dic.Add("shopStatistics", new Dictionary<string, object>() { });

                    Dictionary<string, object> decryptedDic = MiniJSON.Json.Deserialize(decrypttStr) as Dictionary<string, object>;
                    // 第一层   文件
                    Dictionary<string, object> tempDic = decryptedDic["shopStatistics"] as Dictionary<string, object>;

                    foreach (string key in tempDic.Keys)                // 第二层 子键
                    {
                        if (!PrirorioDic.dic["shopStatistics"].ContainsKey(key))     // 是否包含字典key
                        {
                            Dictionary<string, object> subDic = MiniJSON.Json.Deserialize(tempDic[key].ToString()) as Dictionary<string, object>;       // 子典的属性表   
                            ShopStatisticsData shopStatisticsData = new ShopStatisticsData();

                            // With as string, a name that is not a string gives null instead of
                            // throwing. The entry is still stored under its member key.
                            shopStatisticsData.Name = subDic["name"] as string;
                            // Both counters are taken as stored, without SetMix. first goes
                            // through Convert.ToInt32 on MiniJSON's long; shopCount goes through
                            // its text, so the long 12 gives "12" and then 12.
                            shopStatisticsData.First = System.Convert.ToInt32(subDic["first"]);
                            shopStatisticsData.ShopCount = System.Convert.ToInt32(subDic["shopCount"].ToString());

                            // The entry is keyed by the save's member name.
                            PrirorioDic.dic["shopStatistics"].Add(key, shopStatisticsData);                                                   //key 子类ID   value=属性
                        }
                        else
                        {
                            Debug.Log("!!! 这个子键已经存在" + key);
                        }
                    }
                }
                else
                {
                    Debug.Log("ShopStatistics  这个主键已经存在");
                }
            }
            else
            {
                Debug.Log("没有读取到加密文件    ShopStatistics");
                Debug.Log("正在读取源文件地址 : " + PathManager.shopStatisticsSourcePath);
                InitEncryptedFile(shopStatisticsSourcePath);               // 没有数据文件  读取源文件  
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
                if (!PrirorioDic.dic.ContainsKey("shopStatistics"))                                                  // 如果不包含这个大类键
                {
                    PrirorioDic.dic.Add("shopStatistics", new Dictionary<string, object>() { });            // 创建这个大类的字典  

                    Dictionary<string, object> decryptedDic = MiniJSON.Json.Deserialize(str) as Dictionary<string, object>;       //第一层    读出一个文件 / 文件主键
                    // The bundled asset keeps its list under "shop", a different key from the
                    // save's "shopStatistics".
                    List<object> tempDic = decryptedDic["shop"] as List<object>;                                         // 第二层    读出文件子键列表

                    foreach (object subDic in tempDic)                          // 遍历  子键列表  
                    {

                        Dictionary<string, object> subDicR = (Dictionary<string, object>)subDic;

                        // The first entry with a given name wins; repeats are logged and skipped.
                        if (!PrirorioDic.dic["shopStatistics"].ContainsKey(subDicR["name"].ToString()))                 // 如果没有这个子键类
                        {
                            ShopStatisticsData shopStatisticsData = new ShopStatisticsData();

                            shopStatisticsData.Name = subDicR["name"].ToString();
                            // The asset's plain numbers are converted with FileControl.SetMix
                            // before they are stored.
                            shopStatisticsData.First = FileControl.SetMix(subDicR["first"].ToString());
                            shopStatisticsData.ShopCount = FileControl.SetMix(subDicR["shopCount"].ToString());

                            PrirorioDic.dic["shopStatistics"].Add(subDicR["name"].ToString(), shopStatisticsData);                                                   //key 子类ID   value=属性
                        }

                        else                                             // 如果已经包含这个主键  
                        {
                            Debug.LogError(" !!!!  已经存在这个子键 注意名称冲突:   ShopStatistics   ");

                        }


                    }
                }
                else
                {
                    Debug.LogError(" !!!! 字典中已经包含这个最高主键:    ShopStatistics   ");
                }
            }
            else
            {

                // The outer key stays absent when the asset cannot be loaded.
                Debug.LogError("目标文件不存在:" + fullPath);
            }
        }

    }
}
