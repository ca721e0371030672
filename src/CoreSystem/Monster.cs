/*
 * Reads the monster table from Resources and fills PrirorioDic.invariant["monster"] with one
 * MonsterData per row, keyed by the row's name. Init hands the path built from
 * PathManager.invariantPath to AddInvariant. AddInvariant deserializes the JSON with MiniJSON and
 * copies the text fields as they are. It runs every number through FileControl.SetMix: the string
 * overload for whole numbers, and the float overload after Convert.ToSingle for the rest. The
 * damageUp and hpUp arrays become lists in table order, and MonsterData is only the holder that
 * this loader fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

namespace CoreSystem
{
    /// <summary>
    /// Loads the monster table into PrirorioDic.invariant["monster"], keyed by name, with the
    /// numbers stored mixed.
    /// </summary>
    public static class Monster
    {
        private static string fullPath = PathManager.invariantPath + "monster";

        public static void Init()
        {
            Debug.Log("<color=blue>***********初始化Monster***********</color>");
            AddInvariant(fullPath);
        }

        public static void AddInvariant(string fullPath)
        {
            TextAsset ta = Resources.Load(fullPath) as TextAsset;
            if (ta != null)
            {
                string str = ta.text;
                // Dictionary.Add throws if "monster" is already present, so AddInvariant can
                // succeed only once per run; InvariantManager.Init calls it along with the other
                // tables.
                PrirorioDic.invariant.Add("monster", new Dictionary<string, object>());
                Dictionary<string, object> dic = Json.Deserialize(str) as Dictionary<string, object>;
                // Every row must have each field read below; a missing one throws
                // KeyNotFoundException and stops the load partway, with the earlier rows already
                // added.
                List<object> dicList = dic["monster"] as List<object>;
                foreach (object d in dicList)
                {
                    Dictionary<string, object> dic2 = (Dictionary<string, object>)d;
                    MonsterData monster = new MonsterData();
                    monster.Name = dic2["name"].ToString();
                    monster.Model3d = dic2["model3d"].ToString();
                    monster.WeaponPath = dic2["weaponPath"].ToString();
                    monster.WeaponPoint = dic2["weaponPoint"].ToString();
                    // Damage, Hp and NumberBullets are whole numbers and use the string overload
                    // of SetMix; every other number is a float.
                    monster.Damage = FileControl.SetMix(dic2["damage"].ToString());
                    monster.Hp = FileControl.SetMix(dic2["hp"].ToString());
                    // One growth value per difficulty, from difficulty 1.
                    List<int> damageUp = new List<int>();
                    foreach (object o in dic2["damageUp"] as List<object>)
                    {
                        damageUp.Add(FileControl.SetMix(o.ToString()));
                    }
                    monster.DamageUp = damageUp;
                    List<int> hpUp = new List<int>();
                    foreach (object o in dic2["hpUp"] as List<object>)
                    {
                        hpUp.Add(FileControl.SetMix(o.ToString()));
                    }
                    monster.HpUp = hpUp;
                    // The value is parsed through its string form, so a JSON integer such as 3
                    // becomes 3f before it is mixed.
                    monster.Dis = FileControl.SetMix(Convert.ToSingle(dic2["dis"].ToString()));
                    monster.Aspd = FileControl.SetMix(Convert.ToSingle(dic2["aspd"].ToString()));
                    monster.AtkRecover = FileControl.SetMix(Convert.ToSingle(dic2["atkRecover"].ToString()));
                    monster.LookDis = FileControl.SetMix(Convert.ToSingle(dic2["lookDis"].ToString()));
                    monster.LookRotation = FileControl.SetMix(Convert.ToSingle(dic2["lookRotation"].ToString()));
                    monster.LookTeam = FileControl.SetMix(Convert.ToSingle(dic2["lookTeam"].ToString()));
                    monster.LookFrequency = FileControl.SetMix(Convert.ToSingle(dic2["lookFrequency"].ToString()));
                    monster.HearDis = FileControl.SetMix(Convert.ToSingle(dic2["hearDis"].ToString()));
                    monster.HearGapTime = FileControl.SetMix(Convert.ToSingle(dic2["hearGapTime"].ToString()));
                    monster.Msp = FileControl.SetMix(Convert.ToSingle(dic2["msp"].ToString()));
                    monster.Wsp = FileControl.SetMix(Convert.ToSingle(dic2["wsp"].ToString()));
                    monster.NumberBullets = FileControl.SetMix(dic2["numberBullets"].ToString());
                    monster.ReboundTime = FileControl.SetMix(Convert.ToSingle(dic2["reboundTime"].ToString()));
                    // Keyed by name, so two rows with the same name make Add throw.
                    PrirorioDic.invariant["monster"].Add(dic2["name"].ToString(), monster);
                }

                Debug.Log("成功");
            }
            else
            {
                Debug.LogError("没有读取到文件:   " + fullPath);
            }
        }
    }

    /// <summary>
    /// One kind of monster, machine or turret. Soldier.Init reads it; Damage and Hp grow with the
    /// unit's level by the difficulty's DamageUp and HpUp.
    /// </summary>
    public class MonsterData : InvariantData
    {
        public string Model3d { get; set; }
        public int Damage { get; set; }
        public int Hp { get; set; }
        /// <summary>
        /// Kept in the same order as the table's damageUp array, so index 0 holds difficulty 1's
        /// value and index 2 holds difficulty 3's.
        /// </summary>
        public List<int> DamageUp { get; set; }
        public List<int> HpUp { get; set; }
        public float Dis { get; set; }
        public float Aspd { get; set; }
        public float AtkRecover { get; set; }
        public float LookDis { get; set; }
        public float LookRotation { get; set; }
        /// <summary>The Alliance flags that it watches for.</summary>
        public float LookTeam { get; set; }
        public float LookFrequency { get; set; }
        public float HearDis { get; set; }
        public float HearGapTime { get; set; }
        public float Msp { get; set; }
        public float Wsp { get; set; }
        public string WeaponPath { get; set; }
        public string WeaponPoint { get; set; }
        public int NumberBullets { get; set; }
        public float ReboundTime { get; set; }
    }
}
