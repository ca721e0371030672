/*
 * Tests of the battle's skills, props, cameras, alarms and traps, each driven the way the Lua side
 * and the player drive them. Every test starts a battle and parks the monsters, then sends a Lua
 * message through ForLuaHelper.SendMessageToC, clicks the ground or a unit, and lets game time
 * pass with Host.Seconds, Host.Frames or Game.RunUntil. It then checks hit points, positions,
 * components and the messages that Game.Sent recorded. Targets sets up the two monsters most tests
 * aim at, and Trap builds a trigger object for the trap test.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORIO.Battle;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

namespace Prirorio.Tests
{
    /// <summary>Skills and props that the Lua side asks for, and the cameras, alarms and traps of the map.</summary>
    public class SkillTests
    {
        /// <summary>A battle with every monster parked, and the guard and the plant standing still at the points.</summary>
        static MonsterView[] Targets(Vector3 guardAt, Vector3 plantAt)
        {
            // The battle is started first and every monster parked, so only the guard and the
            // plant placed below stand where a skill can reach.
            Game.Battle();
            Game.ParkAllMonsters();
            MonsterView guard = Game.Monster<Guard>();
            MonsterView plant = Game.Monster<Plant>();
            // Both monsters are placed facing angle 0.
            Game.Place(guard, guardAt, 0);
            Game.Place(plant, plantAt, 0);
            return new[] { guard, plant };
        }

        /// <summary>
        /// Sends the same message Lua sends when the player picks a skill by name; the tests then
        /// aim it with a click.
        /// </summary>
        static void UseSkill(string name) { ForLuaHelper.SendMessageToC(MsgDefine.ON_PLAYER_USE_SKILL, name); }

        [Fact]
        public void TheBombIsAimedThrownAfterWalkingIntoRangeAndHitsTheMonstersInItsRadius()
        {
            // The plant stands one unit beside the guard, so both are inside the bomb's radius
            // around the aimed point (2,0,12).
            MonsterView[] monsters = Targets(new Vector3(2, 0, 12), new Vector3(3, 0, 12));
            HeroView hero = Game.Hero(0);
            int hp = monsters[0].Unit.CurHp;

            UseSkill("skill7");
            Assert.True(hero.Unit.IsUsingSkill);
            Assert.True(hero.meshSectorTrans.gameObject.activeSelf);
            Assert.NotNull(hero.meshSectorTrans.GetComponent<MeshFilter>().mesh);
            // The target is at z 12, and the check below expects the hero to stop with z between
            // 3.5 and 4.5 before throwing.
            Game.ClickGround(new Vector3(2, 0, 12));

            // RunUntil returns whether the condition came true within the given seconds, so a
            // timeout fails the assert.
            Assert.True(Game.RunUntil(() => Game.Sent("ReleasedSkill").Count > 0, 5));
            Assert.InRange(hero.transform.position.z, 3.5f, 4.5f);
            Assert.True(Game.RunUntil(() => monsters[1].Unit.CurHp < hp, 3));
            // The guard loses exactly 50 from one bomb.
            Assert.Equal(hp - 50, monsters[0].Unit.CurHp);
            Assert.Equal(new object[] { "skill7" }, Game.Sent("ReleasedSkill"));
            // The aiming sector is hidden again once the bomb is thrown.
            Assert.False(hero.meshSectorTrans.gameObject.activeSelf);
        }

        [Fact]
        public void TheTimeBombCountsDownAndExplodesOrGoesOffWhenLuaSays()
        {
            // The plant is far away at (20,0,20), so only the guard is hit.
            MonsterView[] monsters = Targets(new Vector3(2, 0, 5), new Vector3(20, 0, 20));
            int hp = monsters[0].Unit.CurHp;
            UseSkill("skill11");
            Game.ClickGround(new Vector3(2, 0, 5));
            Assert.True(Game.RunUntil(() => GameObject.Find("txtCutDown") != null, 3));
            Text countdown = GameObject.Find("txtCutDown").GetComponent<Text>();
            Assert.Equal("3", countdown.text);
            // 1.1 seconds is a little over one tick, so the label has moved from 3 to 2.
            Host.Seconds(1.1f);
            Assert.Equal("2", countdown.text);
            Assert.True(Game.RunUntil(() => monsters[0].Unit.CurHp < hp, 3));
            // One explosion costs the guard 70.
            Assert.Equal(hp - 70, monsters[0].Unit.CurHp);

            UseSkill("skill11");
            Game.ClickGround(new Vector3(2, 0, 5));
            Assert.True(Game.RunUntil(() => GameObject.Find("txtCutDown") != null, 3));
            // This message sets the second bomb off at once: the HP is checked with no time
            // passing, and 140 is two bombs of 70.
            ForLuaHelper.SendMessageToC(MsgDefine.SET_TIME_BOMB_EXPLODE, null);
            Assert.Equal(hp - 140, monsters[0].Unit.CurHp);
        }

        [Fact]
        public void TheSpiderMineBuriesThenRunsToAMonsterAndExplodes()
        {
            MonsterView[] monsters = Targets(new Vector3(5, 0, 6), new Vector3(20, 0, 20));
            int hp = monsters[0].Unit.CurHp;
            // Props go through ON_PLAYER_USE_PROP, not through the skill message.
            ForLuaHelper.SendMessageToC(MsgDefine.ON_PLAYER_USE_PROP, "prop1");
            Game.ClickGround(new Vector3(2, 0, 4));

            // Unity names instantiated copies with the "(Clone)" suffix.
            Assert.True(Game.RunUntil(() => GameObject.Find("spiderMine(Clone)") != null, 2));
            GameObject mine = GameObject.Find("spiderMine(Clone)");
            // The mine's NavMeshAgent being switched on marks the end of burying, when it starts
            // running at the guard.
            Assert.True(Game.RunUntil(() => mine.GetComponent<NavMeshAgent>().enabled, 4));
            Assert.True(Game.RunUntil(() => monsters[0].Unit.CurHp < hp, 5));
            Assert.Equal(hp - 60, monsters[0].Unit.CurHp);
            Assert.Equal(new object[] { "prop1" }, Game.Sent("ReleasedSkill"));
        }

        [Fact]
        public void TheDaggerHitsAnAimedEnemyAndTheBleedTicks()
        {
            MonsterView[] monsters = Targets(new Vector3(2, 0, 6), new Vector3(20, 0, 20));
            int hp = monsters[0].Unit.CurHp;
            UseSkill("skill1");
            // A click on the ground does not release the dagger: a second later nothing has been
            // reported, and only the click on the guard aims it.
            Game.ClickGround(new Vector3(2, 0, 3));
            Host.Seconds(1);
            Assert.Empty(Game.Sent("ReleasedSkill"));
            Game.ClickUnit(monsters[0]);

            Assert.True(Game.RunUntil(() => monsters[0].Unit.CurHp < hp, 3));
            // The hit itself costs 30.
            Assert.Equal(hp - 30, monsters[0].Unit.CurHp);
            Host.Seconds(3.5f);
            // 3.5 more seconds give three bleed ticks of 5, so 30 + 15 = 45 lost in all; two more
            // seconds later the HP has not moved.
            Assert.Equal(hp - 30 - 3 * 5, monsters[0].Unit.CurHp);
            Host.Seconds(2);
            Assert.Equal(hp - 30 - 3 * 5, monsters[0].Unit.CurHp);
        }

        [Fact]
        public void TheFlamethrowerBurnsTheNearestMonsterAndThoseInItsBoxUntilItsTimeRunsOut()
        {
            // From the click at (2,0,4) the guard is 4 away and the plant about 4.12 away, so the
            // guard is the nearest and the plant is burnt by the box.
            MonsterView[] monsters = Targets(new Vector3(6, 0, 4), new Vector3(-2, 0, 5));
            int near = monsters[0].Unit.CurHp;
            int boxed = monsters[1].Unit.CurHp;
            UseSkill("skill9");
            Game.ClickGround(new Vector3(2, 0, 4));

            Assert.True(Game.RunUntil(() => monsters[0].Unit.CurHp < near, 5));
            Assert.True(Game.RunUntil(() => monsters[1].Unit.CurHp < boxed, 1));
            // The first turret is kept so its death can be followed after the second one is built.
            GameObject flamer = GameObject.Find("flamethrower(Clone)");
            Assert.NotNull(flamer);

            // A second turret ends the first, whose flame stays out while it plays its death.
            UseSkill("skill9");
            Game.ClickGround(new Vector3(2, 0, 3));
            Assert.True(Game.RunUntil(() => flamer.GetComponent<UnitView>().Unit.IsDead, 5));
            Host.Seconds(1);
            // The flame effect child of the first turret is off while it plays its death.
            Assert.False(flamer.transform.Find("Dummy001/e_flames").gameObject.activeSelf);
            // Unity's == treats a destroyed object as null, so this waits for the first turret to
            // be removed.
            Assert.True(Game.RunUntil(() => GameObject.Find("flamethrower(Clone)") == null, 12));
        }

        [Fact]
        public void TheBlinkMovesTheHeroAndCancellingStopsAiming()
        {
            Game.Battle();
            Game.ParkAllMonsters();
            HeroView hero = Game.Hero(0);
            UseSkill("skill3");
            Game.ClickGround(new Vector3(2, 0, 5));
            // The blink puts the hero exactly on the clicked point with no time passing.
            Assert.Equal(new Vector3(2, 0, 5), hero.transform.position);
            Assert.Equal(new object[] { "skill3" }, Game.Sent("ReleasedSkill"));

            UseSkill("skill7");
            Game.ClickGround(new Vector3(2, 0, 20));
            Host.Seconds(0.5f);
            // The bomb is cancelled half a second after the far click, before the hero gets into
            // range.
            ForLuaHelper.SendMessageToC(MsgDefine.CANCEL_RELEASE_SKILL, null);
            Assert.False(hero.Unit.IsUsingSkill);
            Host.Seconds(6);
            // No second release is reported, yet the hero still ends within 0.35 of the clicked
            // point, so the walk goes on after the cancel.
            Assert.Equal(new object[] { "skill3" }, Game.Sent("ReleasedSkill"));
            Assert.InRange((hero.transform.position - new Vector3(2, 0, 20)).magnitude, 0, 0.35f);
        }

        [Fact]
        public void HealAllHealsEveryHeroAndTheSpeedSkillLastsItsTime()
        {
            Game.Battle();
            Game.ParkAllMonsters();
            foreach (HeroView hero in HeroView.heroViews)
            {
                // Each hero damages itself by 50.
                BattleManager.Instance.Perform(new DamageAction(hero.Unit, hero.Unit, 50));
            }
            ForLuaHelper.SendMessageToC(MsgDefine.ON_PLAYER_USE_PROP, "agentia1");
            // The heal leaves each hero 20 short of MaxHp, which is 30 healed if the heroes
            // started at full health.
            Assert.All(HeroView.heroViews, h => Assert.Equal(h.Unit.MaxHp - 20, h.Unit.CurHp));

            NavMeshAgent agent = Game.Hero(0).GetComponent<NavMeshAgent>();
            float speed = agent.speed;
            UseSkill("skill6");
            // The speed skill adds 2 to the agent's speed and turns on the GhostShadow trail.
            Assert.Equal(speed + 2, agent.speed);
            Assert.True(Game.Hero(0).GetComponent<GhostShadow>().enabled);
            Host.Seconds(4);
            Assert.Equal(speed + 2, agent.speed);
            Host.Seconds(1.5f);
            // The bonus is still there after 4 seconds and gone after 5.5.
            Assert.Equal(speed, agent.speed);
            Assert.Equal(new object[] { "agentia1", "skill6" }, Game.Sent("ReleasedSkill"));
        }

        [Fact]
        public void ACameraThatSeesAHeroRaisesItsAlertorWhichSendsTheMonstersNearby()
        {
            Game.Battle();
            Game.ParkAllMonsters();
            MonsterView guard = Game.Monster<Guard>();
            // The guard is placed at (-6,0,3) facing angle 270.
            Game.Place(guard, new Vector3(-6, 0, 3), 270);
            Alertor alertor = GameObject.Find("alertor1").GetComponent<Alertor>();
            Game.Park(Game.Hero(1));
            Game.Place(Game.Hero(0), new Vector3(-4, 0, 5), 0);
            // The other hero is parked and this one's UnitAgent is switched off, so it stays where
            // the camera sees it.
            Game.Hero(0).GetComponent<UnitAgent>().enabled = false;

            Assert.True(Game.RunUntil(() => alertor.rotateLightObj.activeSelf, 4));
            // The camera is the first machine whose Soldier lists alertor names; its first child
            // is the head that turns toward the hero.
            Transform head = BattleManager.Instance.GetAllUnitView().OfType<MachineView>().First(v => ((Soldier)v.Unit).alertorNames.Count > 0).transform.GetChild(0);
            Host.Seconds(1);
            Vector3 toHero = Game.Hero(0).transform.position - head.position;
            // Comparing unit vectors to one decimal place checks that the head faces the hero.
            Assert.Equal(0f, Vector3.Distance(head.forward, (toHero / toHero.magnitude)), 1);
            Assert.True(Game.RunUntil(() => guard.GetComponent<UnitHearExer>().HasNoise, 3));
            // The guard is sent to (-4,0,10), not to the hero at (-4,0,5).
            Assert.Equal(new Vector3(-4, 0, 10), guard.GetComponent<UnitHearExer>().NoisyPos);
            Assert.True(Game.RunUntil(() => alertor.pointLight.intensity > 0.5f, 1));
        }

        [Fact]
        public void ACameraWithoutAlertorCallsTheMachinePatrolsOnce()
        {
            Game.Battle();
            Game.ParkAllMonsters();
            // The monster count is taken before the camera calls its patrol.
            int monsters = MonsterView.monsterViews.Count;
            Game.Park(Game.Hero(1));
            Game.Place(Game.Hero(0), new Vector3(8, 0, -1), 0);
            Game.Hero(0).GetComponent<UnitAgent>().enabled = false;

            Assert.True(Game.RunUntil(() => BattleManager.Instance.machinePatrolsList.Count == 1, 4));
            // Calling the patrol adds one monster view.
            Assert.Equal(monsters + 1, MonsterView.monsterViews.Count);
            MonsterView called = (MonsterView)BattleManager.Instance.machinePatrolsList[0].UnitView;
            Assert.True(Game.RunUntil(() => called.GetComponent<UnitHearExer>().HasNoise, 2));

            // A second call adds no new patrol; the one already called is only sent to the new
            // point.
            BattleManager.Instance.CallMachinePatrols(new Vector3(0, 0, -8));
            Host.Frames(2);
            Assert.Single(BattleManager.Instance.machinePatrolsList);
            Assert.Equal(new Vector3(0, 0, -8), called.GetComponent<UnitHearExer>().NoisyPos);
        }

        [Fact]
        public void ATrapReportsAHerosEntryAndExitAndGoesWithItsChainAfterItsCount()
        {
            Game.Battle();
            Game.ParkAllMonsters();
            // A count of -1 with an empty chain gives a trap that stays and reports both entry and
            // exit.
            GameObject watch = Trap("trapWatch", new Vector3(2, 0, 3), -1, string.Empty);
            GameObject spring = Trap("trapSpring", new Vector3(2, 0, 7), 1, "chainA");
            GameObject linked = Trap("trapLinked", new Vector3(9, 0, 9), 1, "chainA");
            // A frame passes after the traps are built, before the hero is sent through them.
            Host.Frame();

            Game.ClickGround(new Vector3(2, 0, 9));
            Assert.True(Game.RunUntil(() => spring == null, 6));
            Host.Frame();
            // One frame after the spring trap is gone, the linked trap sharing chainA is gone too,
            // though it stands off the hero's path.
            Assert.True(linked == null);
            Assert.True(watch != null);
            List<TaskData> reports = Game.Sent("UpdateTaskData").Cast<TaskData>().ToList();
            // The reports come in order: the watch trap's entry, its exit, then the spring trap's
            // entry.
            Assert.Equal(new[] { "trapWatch", "trapWatch", "trapSpring" }, reports.Select(r => r.name));
            Assert.Equal(new[] { false, true, false }, reports.Select(r => r.exit));
            Assert.All(reports, r => Assert.Equal("commando", r.job));
            // Every report names the commando job and the trap punishment mini-game type.
            Assert.All(reports, r => Assert.Equal((int)MiniGameType.TrapPunish, r.type));
        }

        static GameObject Trap(string name, Vector3 position, int times, string chain)
        {
            GameObject go = new GameObject(name);
            go.transform.position = position;
            // A trigger sphere of radius 0.6 catches the hero as it walks along x 2 through the
            // watch and spring traps.
            SphereCollider collider = go.AddComponent<SphereCollider>();
            collider.isTrigger = true;
            collider.radius = 0.6f;
            Trap trap = go.AddComponent<Trap>();
            trap.triggerTimes = times;
            trap.chainName = chain;
            return go;
        }
    }
}
