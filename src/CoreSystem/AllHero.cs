/*
 * Loads four per-class upgrade tables from bundled JSON resources. Each table is stored in
 * PrirorioDic.invariant under its class name and keyed by each row's "name". Init calls
 * AddInvariant once per class in a fixed order. AddInvariant reads the resource, finds the array
 * under the same key as the class name, and uses the switch to build one object of the
 * class-specific data type per row. All nine numeric stats pass through FileControl.SetMix: hp and
 * damage as strings, the rest as floats. CommandoData and EngineerData add no members to
 * HeroUpgradeData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
namespace CoreSystem
{
    /// <summary>
    /// Loads the four per-class upgrade tables. Each goes under PrirorioDic.invariant[class name], keyed
    /// by row name.
    /// </summary>
    public static class AllHero
    {
        /// <summary>
        /// Each path is PathManager.invariantPath followed directly by the class name. That name is
        /// also the table key and the JSON array key, which Init passes alongside the path.
        /// </summary>
        private static string volunteerPath = PathManager.invariantPath + "volunteer";
        private static string sniperPath = PathManager.invariantPath + "sniper";        
        private static string engineerPath = PathManager.invariantPath + "engineer";
        private static string commandoPath = PathManager.invariantPath + "commando";

        /// <summary>
        /// Each call registers its own key. A missing resource only skips that one table and the
        /// others still load. An exception in one call, such as bad JSON or a missing field, stops
        /// Init before the later classes.
        /// </summary>
        public static void Init()
        {
            Debug.Log("<color=blue>***********4个英雄升级表***********</color>");
            AddInvariant(volunteerPath, "volunteer");
            AddInvariant(sniperPath, "sniper");
            AddInvariant(engineerPath, "engineer");
            AddInvariant(commandoPath, "commando");
        }
        /// <summary>
        /// heroTyp has three roles: the PrirorioDic.invariant key, the array key inside the JSON,
        /// and the switch selector. A value outside the four cases still registers an empty table
        /// and parses the file, but the default branch adds no rows.
        /// </summary>
        public static void AddInvariant(string fullPath, string heroTyp)
        {
            TextAsset ta = Resources.Load(fullPath) as TextAsset;
            if (ta != null)
            {
                string str = ta.text;
                // The table is registered before parsing, so a failure part way leaves only the
                // rows added so far. A second call for the same class reaches Add with the key
                // already present.
                PrirorioDic.invariant.Add(heroTyp, new Dictionary<string, object>());
                Dictionary<string, object> dic = Json.Deserialize(str) as Dictionary<string, object>;
                // The array must sit under the class name. For example, the "sniper" resource
                // needs a top-level "sniper" array, or this indexer throws KeyNotFoundException.
                List<object> dicList = dic[heroTyp] as List<object>;
                foreach (object d in dicList)
                {
                    Dictionary<string, object> dic2 = (Dictionary<string, object>)d;
                    // The four cases differ only in the type of object created. Adding a class
                    // needs both a new case here and a new AddInvariant call in Init.
                    switch (heroTyp)
                    {
                        case "volunteer":
                            VolunteerData volunteer = new VolunteerData();
                            volunteer.Name = dic2["name"].ToString();
                            // hp and damage go to FileControl.SetMix as strings. The float stats
                            // first go through ToString and Convert.ToSingle, which turns
                            // MiniJSON's double (or long, for whole numbers) into a float; for
                            // example, 1.5 becomes 1.5f before SetMix.
                            volunteer.Hp = FileControl.SetMix(dic2["hp"].ToString());
                            volunteer.Damage = FileControl.SetMix(dic2["damage"].ToString());
                            volunteer.Aspd = FileControl.SetMix( Convert.ToSingle(dic2["aspd"].ToString()));
                            volunteer.Msp = FileControl.SetMix(Convert.ToSingle(dic2["msp"].ToString()));
                            volunteer.Wsp = FileControl.SetMix(Convert.ToSingle(dic2["wsp"].ToString()));
                            volunteer.Dis = FileControl.SetMix(Convert.ToSingle(dic2["dis"].ToString()));
                            volunteer.AtkNoise = FileControl.SetMix(Convert.ToSingle(dic2["atkNoise"].ToString()));
                            volunteer.AtkRecover = FileControl.SetMix(Convert.ToSingle(dic2["atkRecover"].ToString()));
                            // The row is added at the end of the same line as the last stat, keyed
                            // by its "name". A repeated name within one class reaches Add twice
                            // with the same key.
                            volunteer.MoveNoise = FileControl.SetMix(Convert.ToSingle(dic2["moveNoise"].ToString())); PrirorioDic.invariant[heroTyp].Add(dic2["name"].ToString(), volunteer);
                            break;
                        case "sniper":
                            SniperData sniper = new SniperData();
                            sniper.Name = dic2["name"].ToString();
                            sniper.Hp = FileControl.SetMix(dic2["hp"].ToString());
                            sniper.Damage = FileControl.SetMix(dic2["damage"].ToString());
                            sniper.Aspd = FileControl.SetMix(Convert.ToSingle(dic2["aspd"].ToString()));
                            sniper.Msp = FileControl.SetMix(Convert.ToSingle(dic2["msp"].ToString()));
                            sniper.Wsp = FileControl.SetMix(Convert.ToSingle(dic2["wsp"].ToString()));
                            sniper.Dis = FileControl.SetMix(Convert.ToSingle(dic2["dis"].ToString()));
                            sniper.AtkNoise = FileControl.SetMix(Convert.ToSingle(dic2["atkNoise"].ToString()));
                            sniper.AtkRecover = FileControl.SetMix(Convert.ToSingle(dic2["atkRecover"].ToString()));
                            sniper.MoveNoise = FileControl.SetMix(Convert.ToSingle(dic2["moveNoise"].ToString())); PrirorioDic.invariant[heroTyp].Add(dic2["name"].ToString(), sniper);
                            break;
                        case "engineer":
                            EngineerData engineer = new EngineerData();
                            engineer.Name = dic2["name"].ToString();
                            engineer.Hp = FileControl.SetMix(dic2["hp"].ToString());
                            engineer.Damage = FileControl.SetMix(dic2["damage"].ToString());
                            engineer.Aspd = FileControl.SetMix(Convert.ToSingle(dic2["aspd"].ToString()));
                            engineer.Msp = FileControl.SetMix(Convert.ToSingle(dic2["msp"].ToString()));
                            engineer.Wsp = FileControl.SetMix(Convert.ToSingle(dic2["wsp"].ToString()));
                            engineer.Dis = FileControl.SetMix(Convert.ToSingle(dic2["dis"].ToString()));
                            engineer.AtkNoise = FileControl.SetMix(Convert.ToSingle(dic2["atkNoise"].ToString()));
                            engineer.AtkRecover = FileControl.SetMix(Convert.ToSingle(dic2["atkRecover"].ToString()));
                            engineer.MoveNoise = FileControl.SetMix(Convert.ToSingle(dic2["moveNoise"].ToString())); PrirorioDic.invariant[heroTyp].Add(dic2["name"].ToString(), engineer);
                            break;
                        case "commando":
                            CommandoData commando = new CommandoData();
                            commando.Name = dic2["name"].ToString();
                            commando.Hp = FileControl.SetMix(dic2["hp"].ToString());
                            commando.Damage = FileControl.SetMix(dic2["damage"].ToString());
                            commando.Aspd = FileControl.SetMix(Convert.ToSingle(dic2["aspd"].ToString()));
                            commando.Msp = FileControl.SetMix(Convert.ToSingle(dic2["msp"].ToString()));
                            commando.Wsp = FileControl.SetMix(Convert.ToSingle(dic2["wsp"].ToString()));
                            commando.Dis = FileControl.SetMix(Convert.ToSingle(dic2["dis"].ToString()));
                            commando.AtkNoise = FileControl.SetMix(Convert.ToSingle(dic2["atkNoise"].ToString()));
                            commando.AtkRecover = FileControl.SetMix(Convert.ToSingle(dic2["atkRecover"].ToString()));
                            commando.MoveNoise = FileControl.SetMix(Convert.ToSingle(dic2["moveNoise"].ToString())); PrirorioDic.invariant[heroTyp].Add(dic2["name"].ToString(), commando);
                            break;
                        // Class names outside the four cases land here, and their rows are dropped
                        // with no log line.
                        default:
                            break;
                    }
                }                                                                                       //数据读取成功！
                Debug.Log("成功");
            }
            else
            {
                Debug.LogError("没有读取到文件路径:  " + fullPath);
            }
        }

    }
    /// <summary>
    /// Adds no members. Commando rows are created as this type and carry all their data in
    /// HeroUpgradeData.
    /// </summary>
    public class CommandoData : HeroUpgradeData
    {
    }
    /// <summary>
    /// Adds no members. Engineer rows are created as this type.
    /// </summary>
    public class EngineerData : HeroUpgradeData
    {
    }
}
