/*
 * Keeps, for each hero type, the name of the item equipped in each of five slots, and turns those
 * names into stat values. Init fills the shared PrirorioDic "atEquip" table once, then registers
 * the slot tags. The table comes from the encrypted save when that exists, or else from the
 * bundled JSON resource. SetEquipName edits an entry in place. The getters look up a slot's item
 * name and treat the string "null" as an empty slot. For a filled slot they read Hp and Damage for
 * the item's intensify level from the "equip" and "equipLevel" tables, which must already be
 * loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using System.IO.Compression;



namespace CoreSystem
{
    /// <summary>
    /// 玩家 正在装备的 装备
    /// </summary>
    public static class AtEquip
    {
        /// <summary>
        /// Read once when the class is first used, so a later change to
        /// PathManager.atEquipSourcePath is not seen here.
        /// </summary>
        private static string atEquipSourcePath = PathManager.atEquipSourcePath;
        /// <summary>
        /// 存储装备种类
        /// </summary>
        static private List<string> allTag = new List<string>();

        #region AtEquip Tag Util

        public static void Init()
        {
            Debug.Log("<color=green>***********初始化atEquip***********</color>");
            // Loading comes first; neither loader uses the tags, only the stat getters do.
            ReadAcount();

            allTag.Add("weapon");
            allTag.Add("helmet");
            allTag.Add("cuirass");
            allTag.Add("legguard");
            allTag.Add("shoe");
        }

        /// <summary>
        /// The encrypted save takes precedence; the bundled JSON is read only when no save file
        /// exists. If "atEquip" is already in PrirorioDic.dic, nothing is loaded and only a log line is
        /// written.
        /// </summary>
        public static void ReadAcount()
        {
            if (File.Exists(PathManager.encryptPath))
            {
                Debug.Log("读取到加密文件    atEquip");
                // Decrypts the whole save, which holds every table; only its "atEquip" object is
                // used here.
                string decryptedStr = FileControl.DecryptFile(PathManager.encryptPath);
                if (!PrirorioDic.dic.ContainsKey("atEquip"))
                {
                    // The table key is added before any entry is parsed. If parsing throws
                    // partway, the key stays with the entries added so far, and any later call
                    // skips loading.
                    PrirorioDic.dic.Add("atEquip", new Dictionary<string, object>());
                    var decodes = Json.Deserialize(decryptedStr) as Dictionary<string, object>;
                    var dic = decodes["atEquip"] as Dictionary<string, object>;
                    foreach (string key in dic.Keys)
                    {
                        if (!PrirorioDic.dic["atEquip"].ContainsKey(key))
                        {
                            // Each saved entry is itself a JSON string, so it is parsed a second
                            // time. A JSON null or non-string field becomes a null name through
                            // the as-cast, while a missing field throws.
                            var decode = Json.Deserialize(dic[key].ToString()) as Dictionary<string, object>;
                            AtEquipData atEquipData = new AtEquipData();
                            atEquipData.Name = decode["name"] as string;
                            atEquipData.WeaponName = decode["weaponName"] as string;
                            atEquipData.HelmetName = decode["helmetName"] as string;
                            atEquipData.CuirassName = decode["cuirassName"] as string;
                            atEquipData.LegguardName = decode["legguardName"] as string;
                            atEquipData.ShoeName = decode["shoeName"] as string;
                            PrirorioDic.dic["atEquip"].Add(key, atEquipData);
                        }
                        else
                        {
                            Debug.Log("!!! 这个子键已经存在" + key);
                        }
                    }
                }
                else
                {
                    Debug.Log("atEquip  这个主键已经存在");
                }
            }
            else
            {
                Debug.Log("没有读取到加密文件    atEquip");
                Debug.Log("正在读取源文件地址 : " + PathManager.atEquipSourcePath);
                // No save exists yet, so the bundled defaults are loaded instead.
                InitEncryptedFile(atEquipSourcePath);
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
                if (!PrirorioDic.dic.ContainsKey("atEquip"))
                {
                    PrirorioDic.dic.Add("atEquip", new Dictionary<string, object>());
                    var decodes = Json.Deserialize(jsonString) as Dictionary<string, object>;
                    // The bundled file holds a JSON array of entry objects, while the save holds
                    // an object keyed by entry.
                    var equipsData = decodes["atEquip"] as List<object>;
                    foreach (Dictionary<string, object> e in equipsData)
                    {
                        // The entry's name is its key; a repeated name keeps the first entry and
                        // logs an error.
                        if (!PrirorioDic.dic["atEquip"].ContainsKey(e["name"].ToString()))
                        {
                            AtEquipData atEquipData = new AtEquipData();
                            atEquipData.Name = e["name"].ToString();
                            // Here ToString() is called on each field, so a field whose JSON value
                            // is null throws instead of giving a null name.
                            atEquipData.WeaponName = e["weaponName"].ToString();
                            atEquipData.HelmetName = e["helmetName"].ToString();
                            atEquipData.CuirassName = e["cuirassName"].ToString();
                            atEquipData.LegguardName = e["legguardName"].ToString();
                            atEquipData.ShoeName = e["shoeName"].ToString();
                            PrirorioDic.dic["atEquip"].Add(e["name"].ToString(), atEquipData);
                        }
                        else
                        {
                            Debug.LogError(" !!!!  已经存在这个子键 注意名称冲突:   atEquip   ");
                        }
                    }
                }
                else
                {
                    Debug.LogError(" !!!! 字典中已经包含这个最高主键:    atEquip   ");
                }
            }
            else
            {
                Debug.LogError("目标文件不存在:" + fullPath);
            }
        }



        /// <summary>
        /// Returns null when PrirorioDic has no entry for the type or the entry is not AtEquipData; the
        /// callers dereference the result without checking.
        /// </summary>
        static private AtEquipData GetATEquipData(string type)
        {
            return PrirorioDic.GetData("atEquip", type) as AtEquipData;
        }


        //从equipDic中取得equip数据
        static private EquipData GetEquipData(string equipName)
        {
            // Item stats come from the "equip" table through GetInvariantData, apart from the
            // per-player tables this class loads.
            return PrirorioDic.GetInvariantData("equip", equipName) as EquipData;
        }


        /// <summary>
        /// 设置装备的名字
        /// 在佣兵这块的时候修改  
        /// </summary>
        static public void SetEquipName(string type, string tag, string equipName)
        {
            // Changes the shared AtEquipData object in place, so every later lookup sees the new
            // name; an unknown tag changes nothing.
            AtEquipData atData = GetATEquipData(type);
            switch (tag)
            {
                case "weapon":
                    atData.WeaponName = equipName;
                    break;
                case "helmet":
                    atData.HelmetName = equipName;
                    break;
                case "cuirass":
                    atData.CuirassName = equipName;
                    break;
                case "legguard":
                    atData.LegguardName = equipName;
                    break;
                case "shoe":
                    atData.ShoeName = equipName;
                    break;
            }
        }

        /// <summary>
        /// count is stored as passed, with no mixing, so callers must pass it in the form the
        /// "equipLevel" table keeps.
        /// </summary>
        static public void SetEquipLevelUnlock(string equipName, int count)
        {
            EquipLevelData data = PrirorioDic.GetData("equipLevel", equipName) as EquipLevelData;
            data.Unlock = count;
        }

        /// <summary>
        /// 根据种类返回装备的名字
        /// </summary>
        static string GetEquipName(string type, string tag)
        {
            AtEquipData atData = GetATEquipData(type);
            switch (tag)
            {
                case "weapon":
                    return atData.WeaponName;
                case "helmet":
                    return atData.HelmetName;
                case "cuirass":
                    return atData.CuirassName;
                case "legguard":
                    return atData.LegguardName;
                case "shoe":
                    return atData.ShoeName;
                default:
                    // An unknown tag gives a null reference, not the string "null".
                    return null;
            }
        }

        /// <summary>
        /// 根据种类返回当前装备 全部信息
        /// </summary>
        static public EquipInfo GetAllEquipInfo(string type)
        {
            // Each slot's values go through MixControl.GetMix before they are added, and the four
            // totals go through MixControl.SetMix once at the end.
            EquipInfo info = new EquipInfo();
            int Hp = 0;
            int Damage = 0;
            float Aspd = 0;
            float Dis = 0;

            //遍历当前种类下的装备
            for (int i = 0; i < allTag.Count; i++)
            {
                EquipInfo allEquipInfo = new EquipInfo();
                string name = GetEquipName(type, allTag[i]);
                // The string "null" marks an empty slot, which contributes FileControl.SetMix(0)
                // for every stat instead of reading the tables.
                if (name == "null")
                {
                    allEquipInfo.Hp = FileControl.SetMix(0);
                    allEquipInfo.Damage = FileControl.SetMix(0);
                    allEquipInfo.Aspd = FileControl.SetMix(0);
                    allEquipInfo.Dis = FileControl.SetMix(0);
                }
                else
                {
                    EquipData equipData = GetEquipData(name);
                    EquipLevelData equipLevel = PrirorioDic.GetData("equipLevel", name) as EquipLevelData;
                    // The level's Intensify, passed through MixControl.GetMix, indexes the item's
                    // Hp and Damage arrays and must be within their length; a result of 2, for
                    // example, picks Hp[2] and Damage[2].
                    int EquipHpValue = equipData.Hp[MixControl.GetMix(equipLevel.Intensify)];
                    int EquipDamageValue = equipData.Damage[MixControl.GetMix(equipLevel.Intensify)];

                    allEquipInfo.Hp = EquipHpValue;
                    allEquipInfo.Damage = EquipDamageValue;
                    // Aspd and Dis do not depend on the level.
                    allEquipInfo.Aspd = equipData.Aspd;
                    allEquipInfo.Dis = equipData.Dis;
                }
                Hp += MixControl.GetMix(allEquipInfo.Hp);
                Damage += MixControl.GetMix(allEquipInfo.Damage);
                Aspd += MixControl.GetMix(allEquipInfo.Aspd);
                Dis += MixControl.GetMix(allEquipInfo.Dis);
            }
            info.Hp = MixControl.SetMix(Hp);
            info.Damage = MixControl.SetMix(Damage);
            info.Aspd = MixControl.SetMix(Aspd);
            info.Dis = MixControl.SetMix(Dis);
            return info;
        }

        /// <summary>
        /// 根据种类返回当前装备信息
        /// </summary>
        static public EquipInfo GetEquipInfo(string type, string tag)
        {
            EquipInfo info = new EquipInfo();
            string name = GetEquipName(type, tag);
            // Same lookup as one pass of GetAllEquipInfo's loop, returning that slot's values
            // without summing.
            if (name == "null")
            {
                info.Hp = FileControl.SetMix(0);
                info.Damage = FileControl.SetMix(0);
                info.Aspd = FileControl.SetMix(0);
                info.Dis = FileControl.SetMix(0);
                return info;
            }
            else
            {
                EquipData equipData = GetEquipData(name);
                EquipLevelData equipLevel = PrirorioDic.GetData("equipLevel", name) as EquipLevelData;
                int EquipHpValue = equipData.Hp[MixControl.GetMix(equipLevel.Intensify)];
                int EquipDamageValue = equipData.Damage[MixControl.GetMix(equipLevel.Intensify)];

                info.Hp = EquipHpValue;
                info.Damage = EquipDamageValue;
                info.Aspd = equipData.Aspd;
                info.Dis = equipData.Dis;

                return info;
            }
        }

        /// <summary>
        /// 返回英雄武器的路径
        /// </summary>
        static public EquipData WeaponPath(string type)
        {
            // Gives the EquipData of the equipped weapon, or, when the slot is empty, of a fixed
            // default weapon for the hero type.
            string weaponName = GetEquipName(type, "weapon");
            if (weaponName == "null")
            {
                if (type == "commando")
                {
                    weaponName = "weapon10001";
                }
                else if (type == "engineer")
                {
                    weaponName = "weapon10002";
                }
                else if (type == "volunteer")
                {
                    weaponName = "weapon10003";
                }
                else if (type == "sniper")
                {
                    weaponName = "weapon10004";
                }
                else
                {
                    // Any other type logs and falls back to the commando default.
                    Debug.Log("错误职业");
                    weaponName = "weapon10001";
                }

            }
            // The as-cast gives null when the lookup's result is not an EquipData.
            return PrirorioDic.GetInvariantData("equip", weaponName) as EquipData;
        }
        #endregion
    }
}
