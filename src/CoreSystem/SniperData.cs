/*
 * Declares SniperData, a HeroUpgradeData that adds no members.
 */
namespace CoreSystem
{
    public class SniperData : HeroUpgradeData
    {
    }
}
