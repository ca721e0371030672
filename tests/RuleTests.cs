/*
 * Tests the battle rules by performing actions directly on BattleManager's container and recording
 * the notifications it posts. Most tests first build a battle with Game.Battle and then park the
 * monsters so their own behaviour adds no actions. Record subscribes to a notification with the
 * container as sender, so one list can also gather several notifications in the order they are
 * posted. Input is played through the click handlers, and observers on the hero's own object pick
 * up the orders. The patrol and alliance tests use bare objects instead of a battle.
 */
using System.Collections.Generic;
using PRIRORIO.Battle;
using SyleRel.AspectContainer;
using SyleRel.Notifications;
using UnityEngine;
using Xunit;

namespace Prirorio.Tests
{
    /// <summary>The battle's rules, played through BattleManager's container as the game joins it.</summary>
    public class RuleTests
    {
        static IContainer Container { get { return BattleManager.Instance.Container; } }

        /// <summary>Records the args of a notification posted by the container while the test runs.</summary>
        static List<object> Record(string notification, List<object> into = null)
        {
            // Passing an existing list merges notifications into it, which keeps their relative
            // order.
            List<object> seen = into ?? new List<object>();
            Container.AddObserver((sender, args) => seen.Add(args), notification, Container);
            return seen;
        }

        [Fact]
        public void AnAttackOnCooldownIsCancelledAndAReadyOneStartsTheCooldown()
        {
            Game.Battle();
            Game.ParkAllMonsters();
            Unit hero = Game.Hero(0).Unit;
            Unit enemy = Game.Monster<Guard>().Unit;
            List<object> cancelled = Record(ActionHelper.CancelNotification(typeof(AttackAction)));

            // The hero's cooldown is ready, so this attack goes through and sets AttackCD to
            // AttackFreq.
            AttackAction ready = new AttackAction(hero, enemy);
            Container.Perform(ready);
            Assert.False(ready.isCanceled);
            Assert.Equal(((ICombatable)hero).AttackFreq, ((ICombatable)hero).AttackCD);

            AttackAction early = new AttackAction(hero, enemy);
            Container.Perform(early);
            // The cancellation is checked only after one frame has run.
            Host.Frame();
            Assert.True(early.isCanceled);
            // The cancel notification carries the cancelled action itself.
            Assert.Equal(new object[] { early }, cancelled);
        }

        [Fact]
        public void DamageLowersHpAndANegativeAmountHeals()
        {
            Game.Battle();
            Unit hero = Game.Hero(0).Unit;
            // After 30 damage HP is MaxHp - 30, and -10 heals it to MaxHp - 20. Healing 100 would
            // give MaxHp + 80, so it is capped at MaxHp.
            Container.Perform(new DamageAction(hero, hero, 30));
            Assert.Equal(hero.MaxHp - 30, hero.CurHp);
            Container.Perform(new DamageAction(hero, hero, -10));
            Assert.Equal(hero.MaxHp - 20, hero.CurHp);
            Container.Perform(new DamageAction(hero, hero, -100));
            Assert.Equal(hero.MaxHp, hero.CurHp);
        }

        [Fact]
        public void TheReaperKillsEveryUnitAtZeroHpAndRepeatsWhileDeathsFollow()
        {
            Game.Battle();
            Game.ParkAllMonsters();
            Unit guard = Game.Monster<Guard>().Unit;
            Unit plant = Game.Monster<Plant>().Unit;
            Unit patrol = Game.Monster<Patrol>().Unit;
            List<object> deaths = Record(ActionHelper.PerformNotification<DeathAction>());
            // A death that brings another: the patrol falls when the guard dies.
            Container.AddObserver((sender, args) =>
            {
                if (((DeathAction)args).target == guard) patrol.CurHp = 0;
            }, ActionHelper.PerformNotification<DeathAction>(), Container);
            // The plant reaches zero HP without any action, so only the reaper's sweep can kill
            // it.
            plant.CurHp = 0;

            Container.Perform(new DamageAction(guard, guard, 1000));

            // Three deaths: the guard from damage, the plant from the sweep, and the patrol whose
            // HP reached zero during the guard's death.
            Assert.Equal(3, deaths.Count);
            Assert.True(guard.IsDead && plant.IsDead && patrol.IsDead);
            Assert.False(Game.Hero(0).Unit.IsDead);
        }

        [Fact]
        public void AMoveStartIsRefusedDuringAttackRecovery()
        {
            Game.Battle();
            Unit hero = Game.Hero(0).Unit;
            IMovable movable = (IMovable)hero;
            ICombatable combat = (ICombatable)hero;
            Vector3 destination = new Vector3(5, 0, 5);

            // AttackCD equal to AttackFreq means the attack has just begun, which is inside the
            // recovery window.
            combat.AttackCD = combat.AttackFreq;
            Container.Perform(new MoveStartAction(hero, destination));
            Assert.False(movable.IsMoving);

            // For example, with AttackFreq 1 and AttackRecover 0.3, AttackCD becomes 0.69, which
            // is just past recovery, so the move is allowed.
            combat.AttackCD = combat.AttackFreq - combat.AttackRecover - 0.01f;
            Container.Perform(new MoveStartAction(hero, destination));
            Assert.True(movable.IsMoving);
            Assert.Equal(destination, movable.DesPos);
        }

        [Fact]
        public void AWalkingUnitMakesMoveNoiseEverySixFramesAndStopsOnArrival()
        {
            Game.Battle();
            Game.ParkAllMonsters();
            HeroView hero = Game.Hero(0);
            List<object> moves = Record(ActionHelper.PerformNotification<MoveAction>());
            Game.ClickGround(new Vector3(2, 0, -6));
            Assert.True(Game.RunUntil(() => ((IMovable)hero.Unit).IsMoving, 1));

            moves.Clear();
            // Twelve frames at one move every six frames give two MoveActions from the hero.
            Host.Frames(12);
            Assert.Equal(2, moves.FindAll(m => ((MoveAction)m).source == hero.Unit).Count);

            Assert.True(Game.RunUntil(() => !((IMovable)hero.Unit).IsMoving, 5));
            // Arrival is accepted within 0.35 units of the clicked point.
            Assert.InRange((hero.transform.position - new Vector3(2, 0, -6)).magnitude, 0, 0.35f);
        }

        [Fact]
        public void AttackNoiseComesInThePreparePhase()
        {
            Game.Battle();
            Game.ParkAllMonsters();
            List<object> order = new List<object>();
            Record(ActionHelper.PerformNotification<NoiseAction>(), order);
            Record(ActionHelper.PerformNotification<AttackAction>(), order);
            Unit hero = Game.Hero(0).Unit;

            Container.Perform(new AttackAction(hero, Game.Monster<Guard>().Unit));

            // The noise is performed before the attack itself, and its amount is the hero's
            // AttackVolume.
            Assert.IsType<NoiseAction>(order[0]);
            Assert.Equal(((INoisy)hero).AttackVolume, ((NoiseAction)order[0]).amount);
            Assert.IsType<AttackAction>(order[1]);
        }

        [Fact]
        public void ReactionsRunByPriorityThenByOrderOfPlay()
        {
            Game.Battle();
            Unit hero = Game.Hero(0).Unit;
            // The reactions are added in the order low, high, first. The expected order is high
            // (priority 1) first, then first (order 1), then low (order 2). This shows that
            // insertion order is not what decides.
            NoiseAction low = new NoiseAction(hero, Vector3.zero, 1) { priority = 0, orderOfPlay = 2 };
            NoiseAction high = new NoiseAction(hero, Vector3.zero, 2) { priority = 1, orderOfPlay = 5 };
            NoiseAction first = new NoiseAction(hero, Vector3.zero, 3) { priority = 0, orderOfPlay = 1 };
            Container.AddObserver((sender, args) =>
            {
                GameAction root = (GameAction)args;
                Container.AddReaction(root.UniqueID, low);
                Container.AddReaction(root.UniqueID, high);
                Container.AddReaction(root.UniqueID, first);
            }, ActionHelper.PerformNotification<LookDirectionAction>(), Container);
            List<object> noises = Record(ActionHelper.PerformNotification<NoiseAction>());

            Container.Perform(new LookDirectionAction(Game.Hero(0), true));

            Assert.Equal(new object[] { high, first, low }, noises);
        }

        [Fact]
        public void AGroundClickOrdersTheCurrentHeroOrGivesTheAimPoint()
        {
            Game.Battle();
            HeroView hero = Game.Hero(0);
            List<object> moves = new List<object>();
            List<object> aims = new List<object>();
            hero.AddObserver((s, a) => moves.Add(a), MsgDefine.UNIT_SET_MOVE_DES, hero.gameObject);
            hero.AddObserver((s, a) => aims.Add(a), MsgDefine.ON_GET_RELEASE_POS, hero.gameObject);

            Game.ClickGround(new Vector3(3, 0, 1));
            // While a skill is in use, a ground click gives the aim point and no move order.
            hero.Unit.IsUsingSkill = true;
            Game.ClickGround(new Vector3(4, 0, 2));

            Assert.Equal(new object[] { new Vector3(3, 0, 1) }, moves);
            Assert.Equal(new object[] { new Vector3(4, 0, 2) }, aims);
        }

        [Fact]
        public void AClickOnAnEnemyOrdersTheCurrentHeroToAttackIt()
        {
            Game.Battle();
            HeroView hero = Game.Hero(0);
            List<object> targets = new List<object>();
            hero.AddObserver((s, a) => targets.Add(a), MsgDefine.UNIT_SET_ATTACK_TAR, hero.gameObject);
            MonsterView guard = Game.Monster<Guard>();

            Game.ClickUnit(guard);
            // While a skill is in use, a click on an enemy gives no attack order, so only the
            // guard is targeted.
            hero.Unit.IsUsingSkill = true;
            Game.ClickUnit(Game.Monster<Plant>());

            Assert.Equal(new object[] { guard.Unit }, targets);
        }

        [Fact]
        public void APatrolLoopsOrTurnsBackAtTheEndsOfItsRoute()
        {
            Game.Reset();
            UnityEngine.AI.NavMeshAgent agent = new GameObject("walker").AddComponent<UnityEngine.AI.NavMeshAgent>();
            Vector3[] points = { new Vector3(0, 0, 0), new Vector3(5, 0, 0), new Vector3(10, 0, 0) };
            foreach (bool loop in new[] { true, false })
            {
                Patrol patrol = new Patrol { patrolPoints = points, isLoop = loop };
                // Warping to each returned point stands in for arriving there.
                agent.Warp(points[0]);
                List<Vector3> route = new List<Vector3>();
                for (int i = 0; i < 4; i++)
                {
                    Vector3 next;
                    patrol.UpdateDestination(agent, out next);
                    route.Add(next);
                    agent.Warp(next);
                }
                // A looping route wraps from the last point back to the first. A non-looping route
                // turns back and walks the points in reverse.
                Assert.Equal(loop ? new[] { points[1], points[2], points[0], points[1] } : new[] { points[1], points[2], points[1], points[0] }, route);
            }
        }

        [Fact]
        public void TeamsSeeTheirEnemiesButNotTheItemTeamAsEnemies()
        {
            Hero hero = new Hero { teamID = 0 };
            Soldier soldier = new Soldier(1) { teamID = 1 };
            // The item team 道具组 counts as neutral, not as an enemy.
            Soldier item = new Soldier(2) { teamID = (int)UnitTeamIDs.道具组 };

            Assert.True(hero.CheckAlliance(soldier, Alliance.Enemy));
            Assert.False(hero.CheckAlliance(item, Alliance.Enemy));
            Assert.True(hero.CheckAlliance(item, Alliance.Neutrality));
            Assert.False(hero.CheckAlliance(soldier, Alliance.Ally));
            Assert.Equal(10, UnitHelper.GetTeamLayer(0).ToInt());
            // Team 1's allies and team 0's enemies map to the same mask, Obstacle combined with
            // Team2.
            Assert.Equal((int)(Layers.Obstacle | Layers.Team2), soldier.GetAllianceLayer(Alliance.Ally));
            Assert.Equal((int)(Layers.Obstacle | Layers.Team2), hero.GetAllianceLayer(Alliance.Enemy));
            Assert.True(Layers.Unit.Contains(1 << 12));
        }
    }
}
