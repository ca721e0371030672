/*
 * Tests that a battle set up by Game.Battle has the expected teams, unit views, current hero and
 * camera, and that ground clicks, hero selection and pausing act on that battle. Simulated time
 * passes only through Host.Seconds and Host.Frame, so positions and messages are checked at known
 * moments. Messages sent to the Lua side are read back with Game.Sent, which gives the arguments
 * recorded under one message name in order. Later checks count on the selection recorded at battle
 * start still being in that history.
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
    /// <summary>Starting and commanding a battle, from the scene that the example builds.</summary>
    public class BattleStartTests
    {
        [Fact]
        public void ABattleStartsFromTheMap()
        {
            Game.Battle();
            Battle battle = BattleManager.Instance.Container.GetBattle();

            // Select yields the counts in team order, so this also fixes which team is which for
            // the checks below.
            Assert.Equal(new[] { 2, 4, 2 }, battle.teams.Select(t => t.units.Count));
            List<UnitView> views = BattleGroundView.Instance.GetAllUnitViews();
            // The views must come back in the same order as the units flattened team by team, not
            // merely as the same set.
            Assert.Equal(battle.teams.SelectMany(t => t.units), views.Select(v => v.Unit));
            Assert.All(views, v => Assert.Equal(v.Unit.Id.ToString(), v.name));
            // Only the first two teams must have a life bar and exactly one child under the weapon
            // node; the third team's unit is checked on its own below.
            foreach (Unit unit in battle.teams[0].units.Concat(battle.teams[1].units))
            {
                Assert.NotNull(unit.UnitView.LifeBarView);
                Assert.Equal(1, unit.UnitView.weaponNode.childCount);
            }
            // The first unit of the third team is drawn by a MachineView and is a Soldier tied by
            // name to a single alertor, which the scene places at (-6, 0, 12).
            Assert.IsType<MachineView>(views.First(v => v.Unit == battle.teams[2].units[0]));
            Assert.Equal(new List<string> { "alertor1" }, ((Soldier)battle.teams[2].units[0]).alertorNames);
            Assert.Equal(new Vector3(-6, 0, 12), GameObject.Find("alertor1").GetComponent<Alertor>().transform.position);

            // At start the first hero is current and the camera follows it, and that selection has
            // already sent PlayerHeroClick once with 1.
            Assert.Same(Game.Hero(0), BattleGroundView.Instance.curHeroView);
            Assert.Same(Game.Hero(0).transform, BattleGroundView.Instance.GetCameraFollow());
            Assert.Equal(new object[] { 1 }, Game.Sent("PlayerHeroClick"));

            // The sight cones drawn are those of the last sweeps alone.
            Host.Seconds(1);
            Assert.All(DrawHelper.It.sectorsDic.Values, s => Assert.InRange(s.Count, 1, 4));
            // When the scene goes, its monsters leave the list.
            Host.Reset();
            Assert.Empty(MonsterView.monsterViews);
        }

        [Fact]
        public void AGroundClickWalksTheCurrentHeroThereWithItsGuidepost()
        {
            Game.Battle();
            // Monsters are parked so none of them gets in the hero's way during the walk.
            Game.ParkAllMonsters();
            HeroView hero = Game.Hero(0);
            List<object> noises = new List<object>();
            // Collects every performed NoiseAction on the battle container, so the test can show
            // that the walk itself made noise.
            BattleManager.Instance.Container.AddObserver((s, a) => noises.Add(a), ActionHelper.PerformNotification<NoiseAction>(), BattleManager.Instance.Container);
            Vector3 point = new Vector3(2, 0, -6);

            Game.ClickGround(point);
            Host.Seconds(1);
            // The guidepost instance is looked up by its clone name and must stand exactly on the
            // clicked point.
            GameObject guidepost = GameObject.Find("p_guidepost_commando(Clone)");
            Assert.NotNull(guidepost);
            Assert.Equal(point, guidepost.transform.position);

            // Waits up to five seconds for the hero to stop, then half a second more before
            // checking that it stands within 0.35 of the point and the guidepost is gone.
            Assert.True(Game.RunUntil(() => !((IMovable)hero.Unit).IsMoving, 5));
            Host.Seconds(0.5f);
            Assert.InRange((hero.transform.position - point).magnitude, 0, 0.35f);
            Assert.Null(GameObject.Find("p_guidepost_commando(Clone)"));
            Assert.Contains(noises, n => ((NoiseAction)n).source == hero.Unit);
        }

        [Fact]
        public void SelectingAHeroByClickOrFromLuaMovesTheCamera()
        {
            Game.Battle();
            // Clicking the second hero makes it current and moves the camera to it, and
            // PlayerHeroClick now holds 1 from the start and 2 from this click.
            Game.ClickUnit(Game.Hero(1));
            Assert.Same(Game.Hero(1), BattleGroundView.Instance.curHeroView);
            Assert.Same(Game.Hero(1).transform, BattleGroundView.Instance.GetCameraFollow());
            Assert.Equal(new object[] { 1, 2 }, Game.Sent("PlayerHeroClick"));

            // From Lua, 1 selects Hero(0), the same number that selecting it sent out.
            ForLuaHelper.SendMessageToC(MsgDefine.PLAYER_SELECTED_BY_UI, 1);
            Assert.Same(Game.Hero(0), BattleGroundView.Instance.curHeroView);
            Assert.Same(Game.Hero(0).transform, BattleGroundView.Instance.GetCameraFollow());

            // 5 matches no hero, so the current hero stays as it was.
            ForLuaHelper.SendMessageToC(MsgDefine.PLAYER_SELECTED_BY_UI, 5);
            Assert.Same(Game.Hero(0), BattleGroundView.Instance.curHeroView);
        }

        [Fact]
        public void PausingFromLuaStopsEveryUnitUntilItResumes()
        {
            Game.Battle();
            HeroView hero = Game.Hero(0);
            Game.ClickGround(new Vector3(2, 0, -6));
            Host.Seconds(0.5f);
            // Half a second of walking first, so the hero is moving when the pause begins;
            // PauseGameLogic(true) must return true.
            Assert.True(ForLuaHelper.PauseGameLogic(true));
            List<UnitView> units = BattleManager.Instance.GetAllUnitView().ToList();
            Vector3[] before = units.Select(v => v.transform.position).ToArray();

            // Longer than the gap to the next music track, which falls in the pause.
            Host.Seconds(8);
            // Every unit view must be exactly where it was, the walking hero included.
            Assert.Equal(before, units.Select(v => v.transform.position).ToArray());

            // One second after resuming, the hero has walked on from its paused position.
            ForLuaHelper.PauseGameLogic(false);
            Host.Seconds(1);
            Assert.NotEqual(before[0], hero.transform.position);
            // Reads Host's private pending-invoke list by reflection; a PlayBgMusic entry there
            // after the resume shows the music call that fell due during the pause is still
            // queued.
            IEnumerable invokes = (IEnumerable)typeof(Host).GetField("s_invokes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Contains(invokes.Cast<object>(), i => (string)i.GetType().GetField("method").GetValue(i) == "PlayBgMusic");
        }
    }
}
