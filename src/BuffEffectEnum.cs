/// <summary>
/// String constants naming buff effects; BuffSystem matches release-data Effects entries against
/// them in a switch.
/// </summary>
public class BuffEffectEnum
{
    public const string AddAllHeroesHp = "addAllHeroesHp";
    public const string AddSpeed = "addSpeed";
    public const string InstantDamage = "instantDamage";
    public const string ContinuousDamage = "continuousDamage";
    public const string RangeDamage = "rangeDamage";
    public const string SpiderMine = "spiderMine";
}
