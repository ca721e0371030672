/*
 * Reads two JSON tables from Resources into PrirorioDic.invariant and declares the record types
 * they fill, plus two small data classes. Talk and Upgrade follow one pattern. Init passes a path
 * under PathManager.invariantPath to AddInvariant. AddInvariant loads the TextAsset, registers an
 * empty sub-dictionary under the table name, then parses the array of that same name and adds one
 * record per element, keyed by its "name" field. Each Init can succeed once per process, since a
 * second run finds the table key present and Add throws ArgumentException.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using System;
using CoreSystem;

namespace CoreSystem
{
    /// <summary>
    /// Loads the fixed dialogue table from Resources into PrirorioDic.invariant["talk"], one
    /// TalkData per entry keyed by its name.
    /// </summary>
    public static class Talk
    {
        /// <summary>
        /// Resources.Load takes this path relative to a Resources folder and without a file
        /// extension.
        /// </summary>
        static string fullPath = PathManager.invariantPath + "talk";

        public static void Init()
        {
            Debug.Log("<color=blue>***********初始化Talk***********</color>");
            AddInvariant(fullPath);
        }
        public static void AddInvariant(string fullPath)
        {

            //读取Resources文件下面的文件
            TextAsset textAsset = (TextAsset)Resources.Load(fullPath);

            if (textAsset != null)
            {
                string strData = textAsset.text;


                // The table is registered before parsing, so a JSON error or missing field later
                // on leaves an empty or partly filled "talk" table behind.
                PrirorioDic.invariant.Add("talk", new Dictionary<string, object>());
                Dictionary<string, object> readDic = Json.Deserialize(strData) as Dictionary<string, object>;


                // If the text is not a JSON object, readDic is null and this indexer throws. If
                // "talk" is missing, KeyNotFoundException is thrown. If "talk" is not an array,
                // dataList is null and the foreach throws.
                List<object> dataList = readDic["talk"] as List<object>;
                foreach (var item in dataList)
                {
                    Dictionary<string, object> data = (Dictionary<string, object>)item;

                    TalkData talk = new TalkData();
                    talk.Name = data["name"].ToString();
                    // int.Parse works on the text form of the parsed number: a whole number such
                    // as 3 becomes "3" and parses, while a fractional value such as 2.5 throws
                    // FormatException.
                    talk.TalkSkip = int.Parse(data["talkSkip"].ToString());
                    talk.Frame = int.Parse(data["frame"].ToString());

                    // Each list field is copied element by element through ToString, so numbers
                    // inside these arrays are kept as text; a missing array makes the foreach
                    // throw.
                    List<object> roleNameList = data["roleName"] as List<object>;
                    List<string> roleName = new List<string>();
                    foreach (var itt in roleNameList)
                    {
                        roleName.Add(itt.ToString());
                    }
                    talk.RoleName = roleName;

                    List<object> talkLangList = data["talkLang"] as List<object>;
                    List<string> talkLang = new List<string>();
                    foreach (var itt in talkLangList)
                    {
                        talkLang.Add(itt.ToString());
                    }
                    talk.TalkLang = talkLang;

                    List<object> posiList = data["posi"] as List<object>;
                    List<string> posi = new List<string>();
                    foreach (var itt in posiList)
                    {
                        posi.Add(itt.ToString());
                    }
                    talk.Posi = posi;

                    List<object> roleIconList = data["roleIcon"] as List<object>;
                    List<string> roleIcon = new List<string>();
                    foreach (var itt in roleIconList)
                    {
                        roleIcon.Add(itt.ToString());
                    }
                    talk.RoleIcon = roleIcon;

                    List<object> TalkTimeList = data["talkTime"] as List<object>;
                    List<string> TalkTime = new List<string>();
                    foreach (var itt in TalkTimeList)
                    {
                        TalkTime.Add(itt.ToString());
                    }
                    talk.TalkTime = TalkTime;

                    // A repeated name throws ArgumentException here, which stops the load with the
                    // earlier rows already added.
                    PrirorioDic.invariant["talk"].Add(data["name"].ToString(), talk);
                }

                Debug.Log("成功");
            }
            else
            {
                // With no asset nothing is registered, so a later lookup of invariant["talk"]
                // throws KeyNotFoundException.
                Debug.LogError("没有读取到文件:   " + fullPath);
            }
        }
    }

    /// <summary>
    /// One dialogue entry, filled by Talk.AddInvariant; the list properties hand out the stored
    /// lists themselves, so changes through them alter the shared table.
    /// </summary>
    public class TalkData : InvariantData
    {
        private List<string> roleName;
        private List<string> talkLang;
        private List<string> posi;
        private List<string> roleIcon;
        private List<string> talkTime;
        private int talkSkip;
        private int frame;

        public TalkData()
        {

        }

        public List<string> RoleName { get => roleName; set => roleName = value; }
        public List<string> TalkLang { get => talkLang; set => talkLang = value; }
        public List<string> Posi { get => posi; set => posi = value; }
        public List<string> RoleIcon { get => roleIcon; set => roleIcon = value; }
        public List<string> TalkTime { get => talkTime; set => talkTime = value; }
        public int TalkSkip { get => talkSkip; set => talkSkip = value; }
        public int Frame { get => frame; set => frame = value; }
    }
}

namespace CoreSystem
{
    /// <summary>
    /// Loads the level-up threshold table into PrirorioDic.invariant["upgrade"], keyed by name,
    /// with the numeric columns stored in scrambled form.
    /// </summary>
    public static class Upgrade
    {
        static string fullPath = PathManager.invariantPath + "upgrade";

        public static void Init()
        {
            Debug.Log("<color=blue>***********初始化Upgrade***********</color>");
            AddInvariant(fullPath);
        }
        public static void AddInvariant(string fullPath)
        {

            //读取Resources文件下面的文件
            TextAsset textAsset = (TextAsset)Resources.Load(fullPath);

            if (textAsset != null)
            {
                string strData = textAsset.text;


                // As with the talk table, the key is added before parsing, so a failed parse
                // leaves a partial "upgrade" table.
                PrirorioDic.invariant.Add("upgrade", new Dictionary<string, object>());
                Dictionary<string, object> readDic = Json.Deserialize(strData) as Dictionary<string, object>;


                List<object> dataList = readDic["upgrade"] as List<object>;
                foreach (var item in dataList)
                {
                    Dictionary<string, object> data = (Dictionary<string, object>)item;

                    UpgradeData upgrade = new UpgradeData();
                    // The three counts are stored as FileControl.SetMix returns them, not as the
                    // table's plain numbers, so anything reading Exp, SkillPoint or AllSkillPoint
                    // gets that stored form.
                    upgrade.Exp = FileControl.SetMix(data["exp"].ToString());
                    upgrade.SkillPoint = FileControl.SetMix(data["skillPoint"].ToString());
                    upgrade.AllSkillPoint = FileControl.SetMix(data["allSkillPoint"].ToString());
                    upgrade.Name = data["name"].ToString();


                    // A duplicate name throws ArgumentException and ends the loop early.
                    PrirorioDic.invariant["upgrade"].Add(data["name"].ToString(), upgrade);
                }

                Debug.Log("成功");
            }
            else
            {
                Debug.LogError("没有读取到文件:   " + fullPath);
            }
        }
    }

    public class UpgradeData : InvariantData
    {
        private int exp;
        private int skillPoint;
        private int allSkillPoint;

        public UpgradeData()
        {

        }

        public int Exp { get => exp; set => exp = value; }
        public int SkillPoint { get => skillPoint; set => skillPoint = value; }
        public int AllSkillPoint { get => allSkillPoint; set => allSkillPoint = value; }
    }
}

namespace CoreSystem
{
    /// <summary>
    /// Adds nothing to HeroUpgradeData, so an instance passes any cast to that base, such as the
    /// one in PrirorioDic.GetHeroData.
    /// </summary>
    public class VolunteerData : HeroUpgradeData
    {
        public VolunteerData()
        {

        }
    }
}

namespace CoreSystem
{
    /// <summary>
    /// Base record for entries in PrirorioDic.dic; GetData and GetAllData cast stored values to
    /// this type, and values of any other type come back as null.
    /// </summary>
    [System.Serializable]
    public class PrirorioData
    {
        string name;
        int id;

        public PrirorioData()
        {

        }

        public string Name { get => name; set => name = value; }
        public int Id { get => id; set => id = value; }
    }
}
