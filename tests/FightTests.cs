/*
 * Tests the battle's fighting, starting from Game.Battle and keeping only the monsters each test
 * needs. Only parks every monster but one, and ParkAllMonsters parks them all before one is moved
 * with Game.Place. Damage is observed by subscribing to performed DamageAction notifications on
 * the battle container. Tests wait for conditions with Game.RunUntil and a time limit. Private
 * state of UnitSlot and NotificationExtensions is read by reflection, to check slot reservations
 * and handlers removed on death.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PRIRORIO.Battle;
using SyleRel.Notifications;
using UnityEngine;
using Xunit;

namespace Prirorio.Tests
{
    /// <summary>Fighting a battle: the AI, shooting and death, from the scene that the example builds.</summary>
    public class FightTests
    {
        /// <summary>
        /// Returns a list that fills as each DamageAction is performed, so it must be created
        /// before the fighting it should record.
        /// </summary>
        static List<DamageAction> Damages()
        {
            List<DamageAction> damages = new List<DamageAction>();
            BattleManager.Instance.Container.AddObserver((s, a) => damages.Add((DamageAction)a), ActionHelper.PerformNotification<DamageAction>(), BattleManager.Instance.Container);
            return damages;
        }

        /// <summary>Leaves one monster active; the others are parked.</summary>
        static MonsterView Only<T>() where T : SyleRel.AspectContainer.IAspect
        {
            MonsterView kept = Game.Monster<T>();
            foreach (MonsterView monster in MonsterView.monsterViews.Where(m => m != kept).ToArray())
            {
                Game.Park(monster);
            }
            return kept;
        }

        [Fact]
        public void AGuardHearsAWalkingHeroAndGoesToLook()
        {
            Game.Battle();
            MonsterView guard = Only<Guard>();
            Vector3 post = guard.transform.position;
            // Hero 1 is selected and walked toward the guard; the guard must first register a
            // noise and then leave its post by more than 1.5.
            Game.ClickUnit(Game.Hero(1));
            Game.ClickGround(new Vector3(-1, 0, -4));

            Assert.True(Game.RunUntil(() => guard.GetComponent<UnitHearExer>().HasNoise, 2));
            Assert.True(Game.RunUntil(() => (guard.transform.position - post).magnitude > 1.5f, 5));
        }

        [Fact]
        public void AnEnemyThatSeesAHeroChasesAndShootsIt()
        {
            Game.Battle();
            MonsterView patrol = Only<Patrol>();
            HeroView hero = Game.Hero(0);
            List<DamageAction> damages = Damages();

            // Waits up to 15 s for the first hit on hero 0; the first damage must come from the
            // patrol, which by then sees the hero.
            Assert.True(Game.RunUntil(() => hero.Unit.CurHp < hero.Unit.MaxHp, 15));
            Assert.Same(patrol.Unit, damages[0].source);
            Assert.Same(hero, patrol.GetComponent<UnitEyeExer>().VisibleUnit);
            // The life bar shows the current hp, and the last UpdateLifeData message carries id 1
            // with the same hp.
            Assert.Equal(hero.Unit.CurHp, hero.LifeBarView.lifeBar.value);
            LifeData life = (LifeData)Game.Sent("UpdateLifeData").Last();
            Assert.Equal(1, life.id);
            Assert.Equal(hero.Unit.CurHp, life.hp);
        }

        [Fact]
        public void UnitsAtZeroHpDie()
        {
            Game.Battle();
            MonsterView patrol = Only<Patrol>();
            HeroView hero = Game.Hero(0);
            Game.RunUntil(() => hero.Unit.CurHp < hero.Unit.MaxHp, 15);
            // Reads UnitSlot's private map of attacker rings by reflection; the patrol that has
            // hit the hero holds an entry in one ring.
            IDictionary slots = (IDictionary)typeof(UnitSlot).GetField("slots", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hero.GetComponent<UnitSlot>());
            Assert.Contains(slots.Values.Cast<List<Unit>>().SelectMany(s => s), u => u == patrol.Unit);
            // Every entry of the ring is a place of its own.
            List<Unit> ring = slots.Values.Cast<List<Unit>>().Single(s => s.Contains(patrol.Unit));
            float range = ((ICombatable)patrol.Unit).AttackRange;
            Assert.Equal(ring.Count, Enumerable.Range(0, ring.Count).Select(i => hero.GetComponent<UnitSlot>().GetSlotPosition(range, i).ToString()).Distinct().Count());
            // Asked for a place by another hero, the patrol gives up its place by this one.
            patrol.GetComponent<SlotAttack>().GetSlotPosition(Game.Hero(1).gameObject, out _);
            Assert.DoesNotContain(slots.Values.Cast<List<Unit>>().SelectMany(s => s), u => u == patrol.Unit);
            GameObject patrolObject = patrol.gameObject;

            // Lethal damage marks the patrol dead, drops it from monsterViews and every slot, and
            // sends one UpdateTaskData counting one soldier.
            BattleManager.Instance.Perform(new DamageAction(hero.Unit, patrol.Unit, 1000));
            Assert.True(patrol.Unit.IsDead);
            Assert.DoesNotContain(patrol, MonsterView.monsterViews);
            Assert.DoesNotContain(slots.Values.Cast<List<Unit>>().SelectMany(s => s), u => u == patrol.Unit);
            TaskData task = (TaskData)Game.Sent("UpdateTaskData").Single();
            Assert.Equal("soldier", task.name);
            Assert.Equal(1, task.count);

            HeroView other = Game.Hero(1);
            // Hero 0 dying sends OnHeroDie with 1 but no CombatOver while hero 1 lives; hero 1
            // dying later sends CombatOver with false.
            BattleManager.Instance.Perform(new DamageAction(hero.Unit, hero.Unit, 1000));
            Assert.Equal(new object[] { 1 }, Game.Sent("OnHeroDie"));
            Assert.Empty(Game.Sent("CombatOver"));
            // The player picks the other hero before the camera would move off the dead one.
            Game.ClickUnit(other);
            Host.Seconds(5);
            // The history holds the selection made at start and the click just made.
            Assert.Equal(new object[] { 1, 2 }, Game.Sent("PlayerHeroClick"));
            // The dead patrol is gone, and so are the handlers it had for its own eye.
            IDictionary table = (IDictionary)typeof(NotificationExtensions).GetField("s_table", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.True(patrolObject == null);
            // Once destroyed, the patrol is no longer a key among the UnitSeeTargetChage handlers.
            Assert.False(((IDictionary)table["UnitSeeTargetChage"]).Contains(patrolObject));
            BattleManager.Instance.Perform(new DamageAction(other.Unit, other.Unit, 1000));
            Assert.Equal(new object[] { false }, Game.Sent("CombatOver"));
        }

        [Fact]
        public void AnEnemyThatLosesSightSearchesTheLastPosition()
        {
            Game.Battle();
            MonsterView patrol = Only<Patrol>();
            HeroView hero = Game.Hero(0);
            // Hero 1 is parked, so hero 0 is the only hero the patrol can find.
            Game.Park(Game.Hero(1));
            Assert.True(Game.RunUntil(() => patrol.GetComponent<UnitEyeExer>().VisibleUnit == hero, 15));
            // The hero slips out of sight where it stands.
            hero.GetComponent<SphereCollider>().enabled = false;
            Vector3 last = hero.transform.position;

            // The patrol comes within 4.5 of the last seen spot and stops; over the next four
            // seconds it moves on but stays within 9 of that spot.
            Assert.True(Game.RunUntil(() => (patrol.transform.position - last).magnitude < 4.5f && !((IMovable)patrol.Unit).IsMoving, 10));
            Vector3 first = patrol.transform.position;
            Host.Seconds(4);
            Assert.NotEqual(first, patrol.transform.position);
            Assert.InRange((patrol.transform.position - last).magnitude, 0, 9);
        }

        [Fact]
        public void AHeroOrderedToAttackClosesInShootsAndReloads()
        {
            Game.Battle();
            Game.ParkAllMonsters();
            MonsterView guard = Game.Monster<Guard>();
            Game.Place(guard, new Vector3(2, 0, 12), 0);
            HeroView hero = Game.Hero(0);
            List<DamageAction> damages = Damages();

            // Ordering the attack makes hero 0 close in; after its first hit it holds still until
            // the guard dies, somewhere between z 4 and 11, and three of its hits kill the guard.
            Game.ClickUnit(guard);
            Assert.True(Game.RunUntil(() => damages.Count > 0, 10));
            Vector3 held = hero.transform.position;
            Assert.True(Game.RunUntil(() => guard.Unit.IsDead, 20));
            Assert.InRange(held.z, 4f, 11f);
            Assert.Equal(held, hero.transform.position);
            Assert.Equal(3, damages.Count(d => d.source == hero.Unit && d.target == guard.Unit));
            Host.Frames(2);
            // Two frames after the kill the magazine is full again.
            Assert.Equal(hero.Unit.BulletMaximum, hero.Unit.LeftBullet);
        }

        [Fact]
        public void ABulletWhoseTargetDiesFliesOnPastAPillar()
        {
            Game.Battle();
            Game.ParkAllMonsters();
            MonsterView plant = Game.Monster<Plant>();
            Game.Place(plant, new Vector3(1, 0, 5), 0);
            HeroView hero = Game.Hero(0);
            GameObject pillar = new GameObject("Pillar");
            pillar.AddComponent<SphereCollider>();
            // The pillar lies on the line from the hero's hit point through the plant's, half as
            // far again beyond the plant, so a bullet still flying after the target dies reaches
            // it.
            pillar.transform.position = hero.hitPoint.position + (plant.hitPoint.position - hero.hitPoint.position) * 1.5f;

            ForLuaHelper.SendMessageToC(MsgDefine.SET_CURHERO_QUIETNESS, true);
            Assert.True(Game.RunUntil(() => Object.FindObjectOfType<BulletView>() != null, 3));
            // Once a bullet is in flight the plant is killed, and within 1.5 s no bullet is left.
            BattleManager.Instance.Perform(new DamageAction(hero.Unit, plant.Unit, 1000));
            Host.Seconds(1.5f);
            Assert.Null(Object.FindObjectOfType<BulletView>());
        }

        [Fact]
        public void AnAttackerReservesNoSlotWithAPillarBeforeItsTarget()
        {
            Game.Battle();
            Game.ParkAllMonsters();
            HeroView hero = Game.Hero(0);
            MonsterView patrol = Game.Monster<Patrol>();
            // The patrol stands 8 ahead of the hero along +z, turned to face it.
            Game.Place(patrol, hero.transform.position + new Vector3(0, 0, 8), 180);
            float range = ((ICombatable)patrol.Unit).AttackRange;
            GameObject pillar = new GameObject("Pillar");
            pillar.AddComponent<SphereCollider>();
            // The pillar stands half way to the point range - 1 straight toward the patrol,
            // blocking that point.
            pillar.transform.position = hero.hitPoint.position + new Vector3(0, 0, (range - 1) / 2);

            UnitSlot slots = hero.GetComponent<UnitSlot>();
            int slot = slots.Reserve(patrol, patrol.gameObject);
            Assert.NotEqual(-1, slot);
            // A slot is reserved, and it must lie more than 1 from the blocked point.
            Assert.True((slots.GetSlotPosition(range, slot) - (hero.transform.position + new Vector3(0, 0, range - 1))).magnitude > 1);
        }

        [Fact]
        public void AQuietHeroShootsAnEnemyInRange()
        {
            Game.Battle();
            Game.ParkAllMonsters();
            MonsterView plant = Game.Monster<Plant>();
            Game.Place(plant, new Vector3(1, 0, 5), 0);
            List<DamageAction> damages = Damages();

            // Current-hero quietness makes only hero 0 open fire; all-hero quietness brings in
            // hero 1 as well, unless the plant is already dead.
            ForLuaHelper.SendMessageToC(MsgDefine.SET_CURHERO_QUIETNESS, true);
            Assert.True(Game.RunUntil(() => damages.Any(d => d.source == Game.Hero(0).Unit), 3));
            Assert.DoesNotContain(damages, d => d.source == Game.Hero(1).Unit);

            ForLuaHelper.SendMessageToC(MsgDefine.SET_ALLHERO_QUIETNESS, true);
            Assert.True(Game.RunUntil(() => damages.Any(d => d.source == Game.Hero(1).Unit) || plant.Unit.IsDead, 3));
        }
    }
}
