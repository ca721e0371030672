/*
 * Defines the Resources and save-file paths, builds the player profile at startup, and declares
 * the profile record along with its JSON form. Player.Init calls ReadAcount and then takes
 * dic["player"]["player"] as the shared Player.player, which PrirorioDic.player also exposes. When
 * the save file exists, ReadAcount decrypts it and rebuilds each profile from it. Otherwise it
 * runs FileControl.OnceInit and builds a fresh profile from the Resources table in
 * InitEncryptedFile. PlayerData.ToString writes the keys that ReadAcount reads, so a field added
 * to one must be added to the other, or the reload throws KeyNotFoundException.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using System;
using System.IO;
using DG.Tweening;

namespace CoreSystem
{
    /// <summary>
    /// Paths built on sourcePath and invariantPath are Resources paths without extension, used with
    /// Resources.Load. encryptPath and statisticsPath are file paths under
    /// Application.persistentDataPath, which PrirorioDic.SaveEncryptFile writes.
    /// </summary>
    public static class PathManager
    {

        //旧数据获取地址
        static string sourcePath = "Battle/Data/";

        //加密保存  数据地址
        public static string encryptPath = Application.persistentDataPath + @"//encrypt.txt";

        //统计数据保存地址
        public static string statisticsPath = Application.persistentDataPath + @"//statistics.txt";

        /// <summary>
        /// Root folder for the fixed tables: Talk and Upgrade load from it, and so do the shop,
        /// talent, achievement and skill paths below.
        /// </summary>
        public static string invariantPath = "Battle/Data/Invariant/";

        public static string heroSourcePath = sourcePath + "hero";

        public static string playerSourcePath = sourcePath + "player";

        public static string chapterSourcePath = sourcePath + "chapter";

        public static string sectionSourcePath = sourcePath + "section";

        public static string equipLevelSourcePath = sourcePath + "equipLevel";

        public static string usableGoodsSourcePath = sourcePath + "usableGoods";

        public static string atEquipSourcePath = sourcePath + "atEquip";

        public static string shopStatisticsSourcePath = invariantPath + "shop";

        public static string talentUnlockSourcePath = invariantPath + "talent";

        public static string achievementUnlockSourcePath = invariantPath + "achievement";

        public static string skillLevelSourcePath = invariantPath + "skill";


    }


    public static class Player
    {
        static string playerSourcePath = PathManager.playerSourcePath;

        /// <summary>
        /// The live profile, assigned by Init or through the PrirorioDic.player setter; it is null
        /// until one of those has run.
        /// </summary>
        public static PlayerData player;

        /// <summary>
        /// Multiplier in SetRandomFactor and divisor in GetRandomFactor; the two must use the same
        /// value for a stored factor to read back.
        /// </summary>
        static int secondaryInfilling = 1022;

        public static void Init()
        {
            Debug.Log("<color=green>***********初始化Player ***********</color>");
            ReadAcount();
            // Throws KeyNotFoundException if ReadAcount produced no "player" sub-key, for example
            // when the Resources table failed to load or the save file holds other sub-keys only.
            // A stored value that is not a PlayerData leaves player null.
            player = PrirorioDic.dic["player"]["player"] as PlayerData;
        }

        /// <summary>
        /// 读取账户
        /// </summary>
        public static void ReadAcount()
        {

            // Once the save file exists it takes precedence, and the starting table in Resources
            // is no longer read.
            if (File.Exists(PathManager.encryptPath))
            {
                string decryptTxt = FileControl.DecryptFile(PathManager.encryptPath);
                Debug.Log("解密过后的文件大字典内容:     " + decryptTxt);

                // If dic["player"] was already created, nothing is read from the file and the
                // existing entries stay as they are.
                if (!PrirorioDic.dic.ContainsKey("player"))
                {
                    PrirorioDic.dic.Add("player", new Dictionary<string, object>());

                    // Under "player", the file holds an object whose values are JSON texts of
                    // their own, the shape PlayerData.ToString writes, so each value is parsed a
                    // second time below.
                    Dictionary<string, object> readDic = Json.Deserialize(decryptTxt) as Dictionary<string, object>;

                    Dictionary<string, object> readData = readDic["player"] as Dictionary<string, object>;

                    // Every sub-key in the file becomes a PlayerData, not only "player"; Init
                    // picks out the one named "player".
                    foreach (var item in readData.Keys)
                    {

                        //如果键值不存在
                        if (!PrirorioDic.dic["player"].ContainsKey(item))
                        {

                            Dictionary<string, object> data = Json.Deserialize(readData[item].ToString()) as Dictionary<string, object>;

                            PlayerData player = new PlayerData();
                            player.Name = data["name"] as string;

                            // Numbers are copied as stored, without SetMix, matching how ToString
                            // writes the fields. Coin, Talent and TalentMax therefore keep the
                            // form SetMix gave them when the profile was first built.
                            player.Coin = Convert.ToInt32(data["coin"]);

                            // The saved factor has already been multiplied by SetRandomFactor;
                            // GetRandomFactor divides it back.
                            player.RandomFactor = Convert.ToInt32(data["randomFactor"]);

                            player.Talent = Convert.ToInt32(data["talent"]);
                            player.TalentMax = Convert.ToInt32(data["talentMax"]);

                            player.ChapterName = data["chapterName"] as string;
                            player.SectionLevel = Convert.ToInt32(data["sectionLevel"]);

                            player.Language = data["language"] as string;
                            player.Difficulty = Convert.ToInt32(data["difficulty"]);

                            player.MapId = Convert.ToInt32(data["mapId"]);

                            player.MusicSize = Convert.ToSingle(data["musicSize"]);
                            player.MusicSwitch = Convert.ToInt32(data["musicSwitch"]);

                            player.SoundSize = Convert.ToSingle(data["soundSize"]);
                            player.SoundSwitch = Convert.ToInt32(data["soundSwitch"]);

                            player.GameQuality = Convert.ToInt32(data["gameQuality"]);


                            // A missing list key throws KeyNotFoundException, and a value that is
                            // not an array makes the foreach throw NullReferenceException.
                            List<object> gointoHeroes = data["gointoHeroes"] as List<object>;
                            List<string> GointoHeroes = new List<string>();
                            foreach (var itt in gointoHeroes)
                            {
                                GointoHeroes.Add(itt.ToString());
                            }
                            player.GointoHeroes = GointoHeroes;

                            List<object> agentias = data["agentias"] as List<object>;
                            List<string> Agentias = new List<string>();
                            foreach (var itt in agentias)
                            {
                                Agentias.Add(itt.ToString());
                            }
                            player.Agentias = Agentias;

                            List<object> props = data["props"] as List<object>;
                            List<string> Props = new List<string>();
                            foreach (var itt in props)
                            {
                                Props.Add(itt.ToString());
                            }
                            player.Props = Props;


                            // Keyed by the file's own sub-key, so each profile comes back under
                            // the name it was saved with.
                            PrirorioDic.dic["player"].Add(item, player);
                        }
                        else
                        {
                            Debug.Log("!!! 这个子键已经存在" + item);
                        }
                    }

                }
                else
                {
                    Debug.Log("Player  这个主键已经存在");
                }

            }
            else
            {
                Debug.Log("没有读取到加密文件    Player");
                // OnceInit runs before the profile is built, and InitEncryptedFile reads
                // FileControl.RandomFactor right after it.
                FileControl.OnceInit();
                Debug.Log("正在读取源文件地址 : " + PathManager.playerSourcePath);
                InitEncryptedFile(playerSourcePath);
            }

        }

        /// <summary>
        /// ReadAcount calls this when no save file exists, after FileControl.OnceInit, to build the
        /// first profile from the Resources player table.
        /// </summary>
        public static void InitEncryptedFile(string fullPath)
        {

            //读取Resources文件下面的文件
            TextAsset textAsset = (TextAsset)Resources.Load(fullPath);

            if (textAsset != null)
            {
                string strData = textAsset.text;


                // Logs an error and does nothing when dic["player"] already exists, so it never
                // replaces a profile that ReadAcount or an earlier call built.
                if (!PrirorioDic.dic.ContainsKey("player"))
                {
                    PrirorioDic.dic.Add("player", new Dictionary<string, object>());

                    Dictionary<string, object> readDic = Json.Deserialize(strData) as Dictionary<string, object>;

                    // Unlike the save file, the table holds a JSON array under "player", with one
                    // candidate profile per element.
                    List<object> readData = readDic["player"] as List<object>;

                    foreach (var item in readData)
                    {
                        Dictionary<string, object> data = (Dictionary<string, object>)item;

                        // Only the first element is used, because it is stored under the fixed key
                        // "player"; each later element finds that key and is logged and skipped.
                        // An empty array leaves dic["player"] empty, and Init then throws.
                        if (!PrirorioDic.dic["player"].ContainsKey("player"))
                        {

                            PlayerData player = new PlayerData();
                            player.Name = data["name"].ToString();

                            // These three values go through SetMix only here; on reload ReadAcount
                            // copies them as stored.
                            player.Coin = FileControl.SetMix(data["coin"].ToString());
                            player.Talent = FileControl.SetMix(data["talent"].ToString());
                            player.TalentMax = FileControl.SetMix(data["talentMax"].ToString());
                            // Progress starts blank: the text "null" for the chapter and 0 for the
                            // section, difficulty and map.
                            player.ChapterName = "null";
                            player.SectionLevel = 0;

                            player.Language = data["language"].ToString();
                            player.Difficulty = 0;

                            player.MapId = 0;

                            player.MusicSize = Convert.ToSingle(data["musicSize"]);
                            player.MusicSwitch = Convert.ToInt32(data["musicSwitch"]);

                            player.SoundSize = Convert.ToSingle(data["soundSize"]);
                            player.SoundSwitch = Convert.ToInt32(data["soundSwitch"]);

                            player.GameQuality = Convert.ToInt32(data["gameQuality"]);

                            // Needs FileControl.OnceInit to have run first. The stored value is
                            // that factor times 1022, so 7 is stored as 7154.
                            player.RandomFactor = SetRandomFactor(FileControl.RandomFactor);

                            List<object> gointoHeroes = data["gointoHeroes"] as List<object>;
                            List<string> GointoHeroes = new List<string>();
                            foreach (var itt in gointoHeroes)
                            {
                                GointoHeroes.Add(itt.ToString());
                            }
                            player.GointoHeroes = GointoHeroes;

                            List<object> agentias = data["agentias"] as List<object>;
                            List<string> Agentias = new List<string>();
                            foreach (var itt in agentias)
                            {
                                Agentias.Add(itt.ToString());
                            }
                            player.Agentias = Agentias;

                            List<object> props = data["props"] as List<object>;
                            List<string> Props = new List<string>();
                            foreach (var itt in props)
                            {
                                Props.Add(itt.ToString());
                            }
                            player.Props = Props;

                            PrirorioDic.dic["player"].Add("player", player);

                        }
                        else
                        {
                            Debug.Log(" !!!!  已经存在这个子键 注意名称冲突:   player   ");
                        }


                    }

                }
                else
                {
                    Debug.LogError(" !!!! 字典中已经包含这个最高主键:    player   ");
                }

            }
            else
            {
                Debug.LogError("目标文件不存在:" + fullPath);
            }

        }


        /// <summary>
        /// Plain unchecked int multiplication: 3 gives 3066. Inputs up to 2,101,255 come back
        /// through GetRandomFactor, while larger ones wrap past int.MaxValue and do not.
        /// </summary>
        public static int SetRandomFactor(int value)
        {

            return value * secondaryInfilling;

        }

        /// <summary>
        /// Integer division truncates toward zero, so 3066 and 3070 both give 3; only multiples of
        /// 1022 come back exactly.
        /// </summary>
        public static int GetRandomFactor(int value)
        {

            return value / secondaryInfilling;

        }

        /// <summary>
        /// Puts the object Player.player now refers to back under dic["player"]["player"], so a
        /// profile replaced through PrirorioDic.player is the one SaveEncryptFile serializes.
        /// Throws KeyNotFoundException if dic has no "player" entry.
        /// </summary>
        public static void SavePlayerData()
        {
            PrirorioDic.dic["player"]["player"] = player;
        }



    }

    /// <summary>
    /// The profile record persisted through ToString. Coin, Talent and TalentMax hold SetMix values
    /// and RandomFactor holds the multiplied factor, while the settings are kept as plain values.
    /// </summary>
    [System.Serializable]
    public class PlayerData : PrirorioData
    {
        int coin;
        List<string> gointoHeroes;
        int talent;
        int talentMax;
        int randomFactor;
        List<string> agentias;
        List<string> props;
        int mapId;

        public PlayerData()
        {

        }

        /// <summary>
        /// 章节名称
        /// </summary>
        public string ChapterName
        {
            get;
            set;
        }

        /// <summary>
        /// 关卡等级
        /// </summary>
        public int SectionLevel
        {
            get;
            set;
        }

        /// <summary>
        /// 游戏语言
        /// </summary>
        public string Language
        {
            get;
            set;
        }

        /// <summary>
        /// 游戏难度
        /// </summary>
        public int Difficulty
        {
            get;
            set;
        }

        /// <summary>
        /// 音乐声音
        /// </summary>
        public float MusicSize
        {
            get;
            set;
        }

        /// <summary>
        /// 音乐开关
        /// </summary>
        public int MusicSwitch
        {
            get;
            set;
        }

        /// <summary>
        /// 音效声音
        /// </summary>
        public float SoundSize
        {
            get;
            set;
        }

        /// <summary>
        /// 音效开关
        /// </summary>
        public int SoundSwitch
        {
            get;
            set;
        }

        /// <summary>
        /// 游戏画质
        /// </summary>
        public int GameQuality
        {
            get;
            set;
        }

        /// <summary>
        /// 金币
        /// </summary>
        public int Coin { get => coin; set => coin = value; }

        /// <summary>
        /// 出战的英雄
        /// </summary>
        public List<string> GointoHeroes { get => gointoHeroes; set => gointoHeroes = value; }

        /// <summary>
        /// 天赋
        /// </summary>
        public int Talent { get => talent; set => talent = value; }

        /// <summary>
        /// 特工
        /// </summary>
        public List<string> Agentias { get => agentias; set => agentias = value; }

        /// <summary>
        /// 道具名称
        /// </summary>
        public List<string> Props { get => props; set => props = value; }

        public int RandomFactor { get => randomFactor; set => randomFactor = value; }
        public int TalentMax { get => talentMax; set => talentMax = value; }

        public int MapId { get => mapId; set => mapId = value; }

        /// <summary>
        /// Writes the JSON object text that ReadAcount parses back. Id is not among the keys, so a
        /// reloaded profile has Id 0.
        /// </summary>
        public override string ToString()
        {
            Dictionary<string, object> playerData = new Dictionary<string, object>();

            playerData.Add("name", Name);
            playerData.Add("coin", Coin);
            playerData.Add("talent", Talent);
            playerData.Add("talentMax", TalentMax); 
            playerData.Add("gointoHeroes", GointoHeroes);
            playerData.Add("randomFactor", RandomFactor);
            playerData.Add("agentias", Agentias);
            playerData.Add("props", Props);
            playerData.Add("chapterName", ChapterName);
            playerData.Add("sectionLevel", SectionLevel);
            playerData.Add("language", Language);
            playerData.Add("difficulty", Difficulty);
            playerData.Add("mapId", MapId);
            playerData.Add("musicSize", MusicSize);
            playerData.Add("musicSwitch", MusicSwitch);
            playerData.Add("soundSize", SoundSize);
            playerData.Add("soundSwitch", SoundSwitch);
            playerData.Add("gameQuality", GameQuality);

            return Json.Serialize(playerData);


        }

    }
}
