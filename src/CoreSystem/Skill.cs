/*
 * Reads the skill table from Resources into PrirorioDic.invariant["skill"], one SkillData per row
 * keyed by name, in the same way Monster loads its table. The radii go through FileControl.SetMix.
 * The values and additionalValues lists go through MixControl.SetMix. Effect names, paths and the
 * target flag stay plain. SkillData has every member IRelease asks for, so a skill can be passed
 * wherever an IRelease is expected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

namespace CoreSystem
{
    /// <summary>
    /// Loads the skill table into PrirorioDic.invariant["skill"], keyed by name. SkillLevel reads
    /// the same file for the player's skill levels.
    /// </summary>
    public static class Skill
    {
        private static string fullPath = PathManager.invariantPath + "skill";

        public static void Init()
        {
            Debug.Log("<color=blue>***********初始化Skill***********</color>");
            AddInvariant(fullPath);
        }

        public static void AddInvariant(string fullPath)
        {
            TextAsset ta = Resources.Load(fullPath) as TextAsset;
            if (ta != null)
            {
                string str = ta.text;
                // Add throws if "skill" is already present, so this load can succeed only once per
                // run.
                PrirorioDic.invariant.Add("skill", new Dictionary<string, object>());
                Dictionary<string, object> dic = Json.Deserialize(str) as Dictionary<string, object>;
                List<object> dicList = dic["skill"] as List<object>;
                foreach (object d in dicList)
                {
                    Dictionary<string, object> dic2 = (Dictionary<string, object>)d;
                    SkillData skill = new SkillData();
                    skill.Name = dic2["name"].ToString();
                    skill.ModelPath = dic2["modelPath"].ToString();
                    skill.EffectPath = dic2["effectPath"].ToString();
                    // The only number here kept unmixed; int.Parse needs a whole number in the
                    // table, so a value such as "1.5" throws.
                    skill.SkillTarAlliance = int.Parse(dic2["skillTarAlliance"].ToString());
                    skill.EffectR = FileControl.SetMix(Convert.ToSingle(dic2["effectR"].ToString()));
                    skill.UseR = FileControl.SetMix(Convert.ToSingle(dic2["useR"].ToString()));
                    skill.WarnR = FileControl.SetMix(Convert.ToSingle(dic2["warnR"].ToString()));
                    List<string> effects = new List<string>();
                    foreach (object o in dic2["effects"] as List<object>)
                    {
                        effects.Add(o.ToString());
                    }
                    skill.Effects = effects;
                    // values and additionalValues are read by the same index as effects.
                    List<float> values = new List<float>();
                    foreach (object o in dic2["values"] as List<object>)
                    {
                        // Mixed with MixControl.SetMix rather than FileControl.SetMix, unlike the
                        // radii above.
                        values.Add(MixControl.SetMix(float.Parse(o.ToString())));
                    }
                    skill.Values = values;
                    List<float> additionalValues = new List<float>();
                    foreach (object o in dic2["additionalValues"] as List<object>)
                    {
                        additionalValues.Add(MixControl.SetMix(float.Parse(o.ToString())));
                    }
                    skill.AdditionalValues = additionalValues;
                    // A repeated skill name makes Add throw and stops the load.
                    PrirorioDic.invariant["skill"].Add(dic2["name"].ToString(), skill);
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
    /// Name, which IRelease also requires, comes from InvariantData; the three lists are set by the
    /// loader in table order.
    /// </summary>
    public class SkillData : InvariantData, IRelease
    {
        public List<string> Effects { get; set; }
        public List<float> Values { get; set; }
        public List<float> AdditionalValues { get; set; }
        public float UseR { get; set; }
        public float WarnR { get; set; }
        public float EffectR { get; set; }
        public int SkillTarAlliance { get; set; }
        public string ModelPath { get; set; }
        public string EffectPath { get; set; }
    }
}
