/*
 * Does two jobs. First, it loads each talent's unlock state and current level into PrirorioDic.dic
 * under "talentUnlock", from the encrypted save when it exists and otherwise from the bundled
 * asset. It adds the outer key first, then fills it, with no error handling. Second, it reads and
 * writes equipment slots through PrirorioDic lookups: SetEquipName and GetEquipName map a slot tag
 * to one of an AtEquipData's five name fields. GetEquipInfo and GetAllEquipInfo turn the named
 * equipment and its level into stat values, kept in mixed form; sums are unmixed, added and mixed
 * again.
 */
using MiniJSON;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


namespace CoreSystem
{
    /// <summary>
    /// 天赋解锁控制器
    /// </summary>
    public static class TalentUnlock
    {

        //=====================================   具体使用了修改读取源文件地址之外的内容 除非必需  ===========================================
        // =====改完源文件后   更改此地址    
        //Assets\Resources\ConfigInitialization\TalentUnlockInitial
        private static string talentUnlockSourcePath = PathManager.talentUnlockSourcePath;


        public static void Init()
        {
            Debug.Log("<color=green>***********初始化TalentUnlock***********</color>");
            ReadAcount();
        }

        // 开始读取数据      有加密文件用加密文件   没有用源文件  
        public static void ReadAcount()
        {
            // The existence of the save file alone picks this branch.
            if (File.Exists(PathManager.encryptPath))          // 如果存在数据文件
            {
                string decrypttStr = FileControl.DecryptFile(PathManager.encryptPath);

                if (!PrirorioDic.dic.ContainsKey("talentUnlock"))
                {
                    PrirorioDic.dic.Add("talentUnlock", new Dictionary<string, object>() { });

                    Dictionary<string, object> decryptedDic = MiniJSON.Json.Deserialize(decrypttStr) as Dictionary<string, object>;
                    // 第一层   文件
                    Dictionary<string, object> tempDic = decryptedDic["talentUnlock"] as Dictionary<string, object>;

                    foreach (string key in tempDic.Keys)                // 第二层 子键
                    {
                        if (!PrirorioDic.dic["talentUnlock"].ContainsKey(key))     // 是否包含字典key
                        {
                            Dictionary<string, object> subDic = MiniJSON.Json.Deserialize(tempDic[key].ToString()) as Dictionary<string, object>;       // 子典的属性表   
                            TalentUnlockData talentUnlockData = new TalentUnlockData();

                            talentUnlockData.Name = subDic["name"] as string;
                            // Both values come in through Convert.ToInt32 on MiniJSON's long and
                            // are kept as stored, without SetMix.
                            talentUnlockData.Unlock = System.Convert.ToInt32(subDic["unlock"]);
                            talentUnlockData.LevelCurrent = System.Convert.ToInt32(subDic["levelCurrent"]);

                            PrirorioDic.dic["talentUnlock"].Add(key, talentUnlockData);                                                   //key 子类ID   value=属性
                        }
                        else
                        {
                            Debug.Log("!!! 这个子键已经存在" + key);
                        }
                    }
                }
                else
                {
                    Debug.Log("TalentUnlock  这个主键已经存在");
                }
            }
            else
            {
                Debug.Log("没有读取到加密文件    TalentUnlock");
                Debug.Log("正在读取源文件地址 : " + PathManager.talentUnlockSourcePath);
                InitEncryptedFile(talentUnlockSourcePath);               // 没有数据文件  读取源文件  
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

                if (!PrirorioDic.dic.ContainsKey("talentUnlock"))                                                  // 如果不包含这个大类键
                {
                    PrirorioDic.dic.Add("talentUnlock", new Dictionary<string, object>() { });            // 创建这个大类的字典  

                    Dictionary<string, object> decryptedDic = MiniJSON.Json.Deserialize(str) as Dictionary<string, object>;       //第一层    读出一个文件 / 文件主键
                    // The bundled list is under "talent", not "talentUnlock".
                    List<object> tempDic = decryptedDic["talent"] as List<object>;                                         // 第二层    读出文件子键列表

                    foreach (object subDic in tempDic)                          // 遍历  子键列表  
                    {

                        Dictionary<string, object> subDicR = (Dictionary<string, object>)subDic;

                        // Entries are keyed by "name". With a repeated name, the first entry stays
                        // and the repeat is logged.
                        if (!PrirorioDic.dic["talentUnlock"].ContainsKey(subDicR["name"].ToString()))                 // 如果没有这个子键类
                        {
                            TalentUnlockData talentUnlockData = new TalentUnlockData();

                            talentUnlockData.Name = subDicR["name"].ToString();
                            // The asset's plain values are mixed with FileControl.SetMix before
                            // they are stored.
                            talentUnlockData.Unlock = FileControl.SetMix(subDicR["unlock"].ToString());
                            talentUnlockData.LevelCurrent = FileControl.SetMix(subDicR["levelCurrent"].ToString());

                            PrirorioDic.dic["talentUnlock"].Add(subDicR["name"].ToString(), talentUnlockData);                                                   //key 子类ID   value=属性
                        }

                        else                                             // 如果已经包含这个主键  
                        {
                            Debug.LogError(" !!!!  已经存在这个子键 注意名称冲突:   TalentUnlock   ");

                        }


                    }
                }
                else
                {
                    Debug.LogError(" !!!! 字典中已经包含这个最高主键:    TalentUnlock   ");
                }
            }
            else
            {

                Debug.LogError("目标文件不存在:" + fullPath);
            }
        }


        #region  //---------------------------装备---------------------------
        /// <summary>
        /// The tags GetAllEquipInfo walks. Only slots whose tag is in this list add to its totals.
        /// </summary>
        private static List<string> allTag = new List<string>();

        /// <summary>
        /// The as cast gives null when the stored object is of another type, and the callers below
        /// then throw on their first field access.
        /// </summary>
        private static AtEquipData GetATEquipData(string type)
        {
            return PrirorioDic.GetData("TalentUnlock", type) as AtEquipData;

        }

        /// <summary>
        /// Static equipment definitions come from GetInvariantData. The per-player levels are read
        /// separately through GetData("equipLevel", ...).
        /// </summary>
        private static EquipData GetEquipData(string equipName)
        {
            return PrirorioDic.GetInvariantData("equip", equipName) as EquipData;
        }

        /// <summary>
        /// An unknown tag changes nothing. The five tags here must match those in GetEquipName.
        /// </summary>
        public static void SetEquipName(string type, string tag, string equipName)
        {
            AtEquipData atEquipData = GetATEquipData(type);

            switch (tag)
            {
                case "weapon":
                    atEquipData.WeaponName = equipName;
                    break;
                case "helmet":
                    atEquipData.HelmetName = equipName;
                    break;
                case "cuirass":
                    atEquipData.CuirassName = equipName;
                    break;
                case "legguard":
                    atEquipData.LegguardName = equipName;
                    break;
                case "shoe":
                    atEquipData.ShoeName = equipName;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Overwrites the equipment's unlock value with count as given, without SetMix.
        /// </summary>
        public static void SetEquipLevelUnlock(string equipName, int count)
        {
            EquipLevelData equipLevelData = PrirorioDic.GetData("equipLevel", equipName) as EquipLevelData;
            equipLevelData.Unlock = count;
        }

        /// <summary>
        /// Returns null for an unknown tag. That differs from the text "null" the callers below
        /// test for.
        /// </summary>
        private static string GetEquipName(string type, string tag)
        {
            AtEquipData atEquipData = GetATEquipData(type);

            switch (tag)
            {
                case "weapon":
                    return atEquipData.WeaponName;
                case "helmet":
                    return atEquipData.HelmetName;
                case "cuirass":
                    return atEquipData.CuirassName;
                case "legguard":
                    return atEquipData.LegguardName;
                case "shoe":
                    return atEquipData.ShoeName;
                default:
                    return null;
            }
        }

        /// <summary>
        /// For each tag, the slot's mixed values are unmixed and added, and each total is mixed
        /// once at the end. For example, a weapon with Hp 120 and a helmet with Hp 30 give hpR 150,
        /// which is returned as SetMix(150).
        /// </summary>
        public static EquipInfo GetAllEquipInfo(string type)
        {

            EquipInfo equipInfo = new EquipInfo();

            int hpR = 0;
            int damageR = 0;
            float aspdR = 0;
            float disR = 0;
            for (int i = 0; i < allTag.Count; i++)
            {
                EquipInfo equipInfoT = new EquipInfo();

                string equipName = GetEquipName(type, allTag[i]);
                // A slot holding the text "null" adds mixed zeros, which unmix to 0 in the sums
                // below.
                if (equipName == "null")
                {
                    equipInfoT.Hp = FileControl.SetMix(0);
                    equipInfoT.Damage = FileControl.SetMix(0);
                    equipInfoT.Aspd = FileControl.SetMix(0);
                    equipInfoT.Dis = FileControl.SetMix(0);
                }
                else
                {
                    EquipData equipData = GetEquipData(equipName);
                    EquipLevelData equipLevelData = PrirorioDic.GetData("equipLevel", equipName) as EquipLevelData;
                    // Intensify is an index into the per-level stat lists, so level 2 reads Hp[2];
                    // a level past the end throws.
                    int hp = equipData.Hp[equipLevelData.Intensify];
                    int damage = equipData.Damage[equipLevelData.Intensify];
                    equipInfoT.Hp = hp;
                    equipInfoT.Damage = damage;
                    equipInfoT.Aspd = equipData.Aspd;
                    equipInfoT.Dis = equipData.Dis;
                }

                // Each value is unmixed before it is added, so the totals stay plain numbers until
                // the SetMix calls after the loop.
                hpR += MixControl.GetMix(equipInfoT.Hp);
                damageR += MixControl.GetMix(equipInfoT.Damage);
                aspdR += MixControl.GetMix(equipInfoT.Aspd);
                disR += MixControl.GetMix(equipInfoT.Dis);
            }

            equipInfo.Hp = MixControl.SetMix(hpR);
            equipInfo.Damage = MixControl.SetMix(damageR);
            equipInfo.Aspd = MixControl.SetMix(aspdR);
            equipInfo.Dis = MixControl.SetMix(disR);

            return equipInfo;
        }

        /// <summary>
        /// Works like one pass of GetAllEquipInfo's loop but returns the slot's values as held, not
        /// re-mixed.
        /// </summary>
        public static EquipInfo GetEquipInfo(string type, string tag)
        {
            EquipInfo equipInfo = new EquipInfo();
            string equipName = GetEquipName(type, tag);

            // The text "null" gives four mixed zeros and returns before any equipment lookup.
            if (equipName == "null")
            {
                equipInfo.Hp = FileControl.SetMix(0);
                equipInfo.Damage = FileControl.SetMix(0);
                equipInfo.Aspd = FileControl.SetMix(0);
                equipInfo.Dis = FileControl.SetMix(0);

                return equipInfo;
            }
            EquipData equipData = GetEquipData(equipName);
            EquipLevelData equipLevelData = PrirorioDic.GetData("equipLevel", equipName) as EquipLevelData;
            // The equipment's level picks the entry from its per-level Hp and Damage lists, while
            // Aspd and Dis are single values for every level.
            int hp = equipData.Hp[equipLevelData.Intensify];
            int damage = equipData.Damage[equipLevelData.Intensify];
            equipInfo.Hp = hp;
            equipInfo.Damage = damage;
            equipInfo.Aspd = equipData.Aspd;
            equipInfo.Dis = equipData.Dis;
            return equipInfo;
        }

        #endregion
    }

}
