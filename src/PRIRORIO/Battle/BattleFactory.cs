/*
 * Builds a battle container. DataSystem is added first and its Battle is kept, then the other
 * systems are added, and last the three teams are appended to that Battle.
 */
using SyleRel.AspectContainer;

namespace PRIRORIO.Battle
{
    public static class BattleFactory
    {
        /// <summary>
        /// The battle container with its systems, and the battle's teams: the heroes (0, Human),
        /// the enemies (1, Computer) and the machines on the enemies' side (1, Machine).
        /// </summary>
        public static IContainer Create()
        {
            Container game = new Container();
            // DataSystem comes first because its Battle is needed further down to hold the teams.
            Battle battle = game.AddAspect<DataSystem>().Battle;
            game.AddAspect<ActionSystem>();
            game.AddAspect<StateMachine>();
            game.AddAspect<AttackSystem>();
            game.AddAspect<DamageSystem>();
            game.AddAspect<DeathSystem>();
            game.AddAspect<MoveSystem>();
            game.AddAspect<NoiseSystem>();
            game.AddAspect<BehaviacSystem>();
            game.AddAspect<SkillSystem>();
            game.AddAspect<BuffSystem>();

            // The teams are appended in order at indices 0, 1 and 2, and teams[1] is the Computer
            // team. The Machine team also has teamID 1, so it shares the enemies' id.
            battle.teams.Add(new Team(0, ControlModes.Human));
            battle.teams.Add(new Team(1, ControlModes.Computer));
            battle.teams.Add(new Team(1, ControlModes.Machine));
            return game;
        }
    }

    public static class UnitFactory
    {
        public static Unit CreateUnit(CoreSystem.HeroUpgradeData data, int teamID)
        {
            Hero hero = new Hero();
            // teamID is set after Load, so it replaces any value Load may set.
            hero.Load(data);
            hero.teamID = teamID;
            return hero;
        }
    }
}
