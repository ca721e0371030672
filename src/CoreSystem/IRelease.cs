using System.Collections.Generic;

namespace CoreSystem
{
    /// <summary>
    /// What a hero can release, a skill or an item: its effects with their values (mixed), the
    /// ranges (mixed), what it is aimed at, and its model and effect.
    /// </summary>
    public interface IRelease
    {
        string Name { get; }
        List<string> Effects { get; }
        List<float> Values { get; }
        List<float> AdditionalValues { get; }
        float UseR { get; }
        float WarnR { get; }
        float EffectR { get; }
        int SkillTarAlliance { get; }
        string ModelPath { get; }
        string EffectPath { get; }
    }
}
