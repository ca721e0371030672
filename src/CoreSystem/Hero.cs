/*
 * Builds the "hero" table in PrirorioDic.dic from one of two sources, one HeroData per hero keyed
 * by name. Init calls ReadAcount, which prefers the encrypted file at PathManager.encryptPath and
 * decrypts it with FileControl.DecryptFile. Only when that file does not exist does it fall back
 * to InitEncryptedFile and the bundled resource at PathManager.heroSourcePath. The bundled
 * resource holds an array of hero objects whose numbers pass through FileControl.SetMix. The
 * decrypted text holds an object mapping names to hero entries whose numbers are converted only
 * with Convert.ToInt32. HeroData.ToString writes the same keys back as a JSON string, the form
 * ReadAcount parses for each entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using System.IO;
namespace CoreSystem
{
    /// <summary>
    /// Builds the shared "hero" table in PrirorioDic.dic, keyed by each hero's name. The saved encrypted
    /// file takes priority and the bundled resource is read only when no saved file exists.
    /// </summary>
    public static class Hero
    {
        /// <summary>
        /// Used as a Resources.Load path, relative to a Resources folder and without extension.
        /// </summary>
        private static string heroSourcePath = PathManager.heroSourcePath;
        public static void Init()
        {
            Debug.Log("<color=green>***********初始化hero***********</color>");
            ReadAcount();
        }
        /// <summary>
        /// Despite its name, this reads the bundled TextAsset and writes no file. When "hero" is
        /// already registered, it only logs an error and reads no rows. A row whose name is already
        /// in the table is skipped with a log line, so the first row with a given name is the one
        /// kept.
        /// </summary>
        public static void InitEncryptedFile(string fullPath)
        {
            TextAsset ta = Resources.Load(fullPath) as TextAsset;
            if (ta != null)
            {
                string str = ta.text;
                // Checking first means a repeat call, or a call after ReadAcount has filled the
                // table, leaves the existing table untouched.
                if (!PrirorioDic.dic.ContainsKey("hero"))
                {
                    PrirorioDic.dic.Add("hero", new Dictionary<string, object>());
                    // Expects a top-level "hero" array of hero objects, unlike the name-keyed
                    // object that ReadAcount reads.
                    Dictionary<string, object> dic = Json.Deserialize(str) as Dictionary<string, object>;
                    List<object> dicList = dic["hero"] as List<object>;
                    foreach (object d in dicList)
                    {
                        Dictionary<string, object> dic2 = (Dictionary<string, object>)d;
                        if (!PrirorioDic.dic["hero"].ContainsKey(dic2["name"].ToString()))
                        {
                            HeroData heroNode = new HeroData();
                            heroNode.Name = dic2["name"].ToString();
                            heroNode.HeroName = dic2["heroName"].ToString();
                            heroNode.Type = dic2["type"].ToString();
                            heroNode.Profile = dic2["profile"].ToString();
                            heroNode.Model3d = dic2["model3d"].ToString();
                            heroNode.Icon = dic2["icon"].ToString();
                            heroNode.Picture = dic2["picture"].ToString();
                            heroNode.WeaponPoint = dic2["weaponPoint"].ToString();
                            heroNode.GuidepostPath = dic2["guidepostPath"].ToString();
                            // Level, CurrExp, UpgradeExp and SkillPoint reach FileControl.SetMix
                            // as strings. IsGointo alone is parsed with int.Parse and stored
                            // unmixed, so a fractional value there throws FormatException.
                            heroNode.Level = FileControl.SetMix(dic2["level"].ToString());
                            heroNode.CurrExp = FileControl.SetMix(dic2["currExp"].ToString());
                            heroNode.IsGointo = int.Parse(dic2["isGointo"].ToString());
                            heroNode.UpgradeExp = FileControl.SetMix(dic2["upgradeExp"].ToString());
                            heroNode.SkillPoint = FileControl.SetMix(dic2["skillPoint"].ToString());
                            // A missing or non-array skillIds or equipSkills makes the foreach
                            // throw. An empty array gives an empty list.
                            List<object> list1 = dic2["skillIds"] as List<object>;
                            List<string> skillIds = new List<string>();
                            foreach (object o in list1)
                            {
                                skillIds.Add(o.ToString());
                            }
                            heroNode.SkillIds = skillIds;
                            List<object> list = dic2["equipSkills"] as List<object>;
                            List<string> equipSkills = new List<string>();
                            foreach (object o in list)
                            {
                                equipSkills.Add(o.ToString());
                            }
                            heroNode.EquipSkills = equipSkills;
                            PrirorioDic.dic["hero"].Add(dic2["name"].ToString(), heroNode);
                        }
                        else
                        {
                            Debug.Log(" !!!!  已经存在这个子键 注意名称冲突:      " + dic2["name"].ToString());
                        }
                    }
                }
                else
                {
                    Debug.LogError(" !!!! 字典中已经包含这个最高主键:    hero   ");
                }
            }
            else
            {
                Debug.LogError(" !!! 目标文件不存在:" + fullPath);
            }
        }
        /// <summary>
        /// The source is chosen only by File.Exists. Once the encrypted file exists, the bundled
        /// resource is not read in this call, even if decryption or parsing throws.
        /// </summary>
        public static void ReadAcount()
        {
            if (File.Exists(PathManager.encryptPath))
            {
                Debug.Log("读取到加密文件    hero");
                // 加密文件存在
                //从加密文件中读取物品数据信息 —— 解密
                string str = FileControl.DecryptFile(PathManager.encryptPath);
                // If "hero" is already registered, the decrypted text is not parsed and only a log
                // line is written.
                if (!PrirorioDic.dic.ContainsKey("hero"))
                {
                    PrirorioDic.dic.Add("hero", new Dictionary<string, object>());
                    Dictionary<string, object> dic = Json.Deserialize(str) as Dictionary<string, object>;
                    // Here "hero" maps to a JSON object whose keys are hero names, not to an
                    // array. An array makes this cast null, and dicList.Keys then throws
                    // NullReferenceException.
                    Dictionary<string, object> dicList = dic["hero"] as Dictionary<string, object>;
                    foreach (string d in dicList.Keys)
                    {
                        if (!PrirorioDic.dic["hero"].ContainsKey(d))
                        {
                            // Each entry's value is turned into text and parsed again, so it must
                            // be a JSON string holding an encoded hero object, as
                            // HeroData.ToString produces. A nested JSON object here would become
                            // its .NET type name, not JSON text.
                            Dictionary<string, object> dic2 = Json.Deserialize(dicList[d].ToString()) as Dictionary<string, object>;
                            HeroData heroNode = new HeroData();
                            heroNode.Name = dic2["name"].ToString();
                            heroNode.HeroName = dic2["heroName"].ToString();
                            heroNode.Type = dic2["type"].ToString();
                            heroNode.Profile = dic2["profile"].ToString();
                            heroNode.Model3d = dic2["model3d"].ToString();
                            heroNode.Icon = dic2["icon"].ToString();
                            heroNode.Picture = dic2["picture"].ToString();
                            heroNode.WeaponPoint = dic2["weaponPoint"].ToString();
                            heroNode.GuidepostPath = dic2["guidepostPath"].ToString();
                            // Numbers from this source are stored with Convert.ToInt32 only, with
                            // no FileControl.SetMix. For example, a saved level of 3 arrives from
                            // MiniJSON as a long 3 and is stored as 3.
                            heroNode.Level = Convert.ToInt32(dic2["level"]);
                            heroNode.CurrExp = Convert.ToInt32(dic2["currExp"]);
                            heroNode.IsGointo = Convert.ToInt32(dic2["isGointo"]);
                            heroNode.UpgradeExp = Convert.ToInt32(dic2["upgradeExp"]);
                            heroNode.SkillPoint = Convert.ToInt32(dic2["skillPoint"]);
                            List<object> list1 = dic2["skillIds"] as List<object>;
                            List<string> skillIds = new List<string>();
                            foreach (object o in list1)
                            {
                                skillIds.Add(o.ToString());
                            }
                            heroNode.SkillIds = skillIds;
                            List<object> list = dic2["equipSkills"] as List<object>;
                            List<string> equipSkills = new List<string>();
                            foreach (object o in list)
                            {
                                equipSkills.Add(o.ToString());
                            }
                            heroNode.EquipSkills = equipSkills;
                            // Keyed by the outer JSON key d, not the inner "name" field, so the
                            // table key and heroNode.Name can differ.
                            PrirorioDic.dic["hero"].Add(d, heroNode);
                        }
                    }
                }
                else
                {
                    Debug.Log("hero  这个主键已经存在");
                }
            }
            else
            {
                Debug.Log("没有读取到加密文件    hero ");
                Debug.Log("正在读取源文件地址 : " + PathManager.heroSourcePath);
                // Passes the static copy of the source path. This fallback runs on every start
                // when the encrypted file is absent.
                InitEncryptedFile(heroSourcePath);
            }
        }
    }
    /// <summary>
    /// Holds one hero's mutable state and is marked [Serializable]. ToString is overridden to
    /// produce JSON rather than a short label, so concatenating or logging a HeroData prints its
    /// full JSON.
    /// </summary>
    [Serializable]
    public class HeroData : PrirorioData
    {
        #region 字段
        private string heroName;
        /// <summary>
        /// 是否加入
        /// </summary>
        private int isGointo;
        private string type;
        private string profile;
        private string model3d;
        private string icon;
        private string picture;
        private int level;
        private int currExp;
        private int upgradeExp;
        /// <summary>
        /// 装备的技能
        /// </summary>
        private List<string> equipSkills;
        /// <summary>
        /// 已拥有的技能
        /// </summary>
        private List<string> skillIds;
        private int skillPoint;
        private string weaponPoint;
        private string guidepostPath;


        #endregion

        #region 属性
        public string HeroName
        {
            get { return heroName; }
            set { heroName = value; }
        }
        public int IsGointo
        {
            get { return isGointo; }
            set { isGointo = value; }
        }
        public string Type
        {
            get { return type; }
            set { type = value; }
        }
        public string Profile
        {
            get { return profile; }
            set { profile = value; }
        }
        public string Model3d
        {
            get { return model3d; }
            set { model3d = value; }
        }
        public string Icon
        {
            get { return icon; }
            set { icon = value; }
        }
        public string Picture
        {
            get { return picture; }
            set { picture = value; }
        }
        public int Level
        {
            get { return level; }
            set { level = value; }
        }
        public int CurrExp
        {
            get { return currExp; }
            set { currExp = value; }
        }
        public int UpgradeExp
        {
            get { return upgradeExp; }
            set { upgradeExp = value; }
        }
        public List<string> SkillIds
        {
            get { return skillIds; }
            set { skillIds = value; }
        }
        public int SkillPoint
        {
            get { return skillPoint; }
            set { skillPoint = value; }
        }
        public List<string> EquipSkills
        {
            get { return equipSkills; }
            set { equipSkills = value; }
        }
        public string WeaponPoint
        {
            get { return weaponPoint; }
            set { weaponPoint = value; }
        }
        public string GuidepostPath
        {
            get { return guidepostPath; }
            set { guidepostPath = value; }
        }


        #endregion

        /// <summary>
        /// Puts all sixteen fields into a dictionary under the keys both loaders read, then
        /// serializes it with MiniJSON. The int fields are written as stored, so a hero loaded from
        /// the resource writes its SetMix results, and ReadAcount reads them back with
        /// Convert.ToInt32 without another SetMix. A null skill list is written as JSON null, but
        /// both loaders need an array there.
        /// </summary>
        public override string ToString()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("name", Name);
            dic.Add("heroName", HeroName);
            dic.Add("isGointo", IsGointo);
            dic.Add("type", Type);
            dic.Add("profile", Profile);
            dic.Add("model3d", Model3d);
            dic.Add("icon", Icon);
            dic.Add("picture", Picture);
            dic.Add("level", Level);
            dic.Add("currExp", CurrExp);
            dic.Add("upgradeExp", UpgradeExp);
            dic.Add("equipSkills", EquipSkills);
            dic.Add("skillIds", SkillIds);
            dic.Add("skillPoint", SkillPoint);
            dic.Add("weaponPoint", WeaponPoint);
            dic.Add("guidepostPath", GuidepostPath);
            return Json.Serialize(dic);
        }

    }
}
