namespace CoreSystem
{
    /// <summary>
    /// Loads every fixed table into PrirorioDic.invariant. FileControl.Init calls it once, before
    /// anything reads the tables.
    /// </summary>
    public static class InvariantManager
    {
        public static void Init()
        {
            AllHero.Init();
            Equip.Init();
            Goods.Init();
            Achievement.Init();
            Talk.Init();
            Upgrade.Init();
            Monster.Init();
            Skill.Init();
        }
    }
}
