/*
 * Adds single components to bare GameObjects that each test builds, then advances Host frames or
 * seconds and checks transforms, UI values, meshes, materials and messages read back through
 * Game.Sent. Each test first calls Game.Reset, or Game.LoadData where data tables are needed, and
 * only then builds its objects. Box makes tagged 2D collider objects for the mini-game test.
 * Several tests use an object named AudioListener as the position that distance and camera logic
 * read.
 */
using System.Collections.Generic;
using System.Linq;
using CoreSystem;
using ixteria;
using LuaFramework;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Prirorio.Tests
{
    /// <summary>The components of the other scenes and the UI, added to objects as their scenes hold them.</summary>
    public class ComponentTests
    {
        /// <summary>
        /// Makes a named, tagged object at a position with a BoxCollider2D of the given size; the
        /// mini-game test tags its goal win and its wall wall, and expects each message to carry
        /// the name of the object that was hit.
        /// </summary>
        static GameObject Box(string name, string tag, Vector3 position, Vector2 size)
        {
            GameObject go = new GameObject(name);
            go.tag = tag;
            go.transform.position = position;
            go.AddComponent<BoxCollider2D>().size = size;
            return go;
        }

        [Fact]
        public void TheMiniGameBoxMovesTurnsAndReportsWallsAndTheGoal()
        {
            Game.Reset();
            GameObject player = Box("player", "Untagged", Vector3.zero, new Vector2(1, 1));
            PlayerMoves moves = player.AddComponent<PlayerMoves>();
            moves.collider = player.GetComponent<BoxCollider2D>();
            // At speed 3, one second moves the player about 3 along x, hence the range 2.8 to 3.2.
            moves.moveSpeed = 3f;
            player.AddComponent<MiniGamePlayerCollision>();
            Box("wall1", "wall", new Vector3(6, 0, 0), new Vector2(1, 10));
            Box("goal", "win", new Vector3(3, 4, 0), new Vector2(1, 1));

            Host.Seconds(1);
            Assert.InRange(player.transform.position.x, 2.8f, 3.2f);
            // F1 turns the box to 90 degrees about z; from (3, 0) it then heads up and reaches the
            // goal at (3, 4) within two seconds, which sends MiniGameWin with the goal's name.
            Host.PressKey(KeyCode.F1);
            Host.Frame();
            Assert.Equal(90f, player.transform.localEulerAngles.z, 3);
            Assert.True(Game.RunUntil(() => Game.Sent("MiniGameWin").Count > 0, 2));
            Assert.Equal(new object[] { "goal" }, Game.Sent("MiniGameWin"));

            // F2 turns it back to 0 degrees, so it heads along x again until it meets the wall at
            // x = 6, and MiniGameOver carries the wall's name.
            Host.PressKey(KeyCode.F2);
            Host.Frame();
            Assert.Equal(0f, player.transform.localEulerAngles.z, 3);
            Assert.True(Game.RunUntil(() => Game.Sent("MiniGameOver").Count > 0, 2));
            Assert.Equal(new object[] { "wall1" }, Game.Sent("MiniGameOver"));
        }

        [Fact]
        public void TheMinimapFollowsThePlayerAndTheClampedCamera()
        {
            Game.Reset();
            // The hero object is named 0 and stands at (2, 0, 3); the AudioListener object stands
            // at (50, 0, -3), outside the x clamp.
            GameObject hero = new GameObject("0");
            hero.transform.position = new Vector3(2, 0, 3);
            new GameObject("AudioListener").transform.position = new Vector3(50, 0, -3);
            MapText minimap = new GameObject("Minimap").AddComponent<MapText>();
            minimap.typeIcon = new GameObject("icon").AddComponent<RectTransform>();
            minimap.map = new GameObject("map").AddComponent<RectTransform>();
            minimap.cameraClampX = new Vector2(-10, 10);
            minimap.cameraClampY = new Vector2(-10, 10);
            minimap.beisu = 2f;

            // After one frame the icon sits at the hero's (x, z) times beisu, so (2, 3) gives (4,
            // 6). The map moves the other way by the listener's clamped (x, z) times beisu: x = 50
            // is clamped to 10 and gives -20, while z = -3 is in range and gives 6.
            Host.Frame();
            Assert.Equal(new Vector3(4, 6, 0), minimap.typeIcon.localPosition);
            Assert.Equal(new Vector3(-20, 6, 0), minimap.map.localPosition);
        }

        [Fact]
        public void APathMoverGoesAlongItsWaypointsAndBack()
        {
            Game.Reset();
            // Three waypoints make two legs: along x to (4, 0, 0), then along z to (4, 0, 4).
            Transform[] points = new[] { new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(4, 0, 4) }
                .Select((p, i) => { GameObject w = new GameObject("w" + i); w.transform.position = p; return w.transform; }).ToArray();
            TsfDoPath mover = new GameObject("mover").AddComponent<TsfDoPath>();
            mover.allTsf = points;
            Host.Frame();

            // Played forward over one second, the mover is at the middle waypoint at half time and
            // on the last one after 1.1 s; played backwards over one second, it returns to the
            // first point.
            mover.DOPlayForward(1f);
            Host.Seconds(0.5f);
            Assert.Equal(new Vector3(4, 0, 0), mover.transform.position);
            Host.Seconds(0.6f);
            Assert.Equal(new Vector3(4, 0, 4), mover.transform.position);
            mover.DOPlayBackwards(1f);
            Host.Seconds(1.1f);
            Assert.Equal(Vector3.zero, mover.transform.position);
        }

        [Fact]
        public void ATrapMarkShowsNearTheListenerAndAClickCountsOnlyClose()
        {
            Game.Reset();
            GameObject listener = new GameObject("AudioListener");
            listener.transform.position = new Vector3(20, 0, 0);
            GameObject trap = new GameObject("trap1");
            GameObject mark = new GameObject("click");
            mark.AddComponent<RectTransform>();
            mark.transform.SetParent(trap.transform);
            TrapClick click = trap.AddComponent<TrapClick>();

            // With the listener 20 away, two frames leave the mark hidden.
            Host.Frames(2);
            Assert.False(mark.activeSelf);
            // At distance 5 the mark shows at scale 0.75, but a click there sends nothing.
            listener.transform.position = new Vector3(5, 0, 0);
            Host.Frame();
            Assert.True(mark.activeSelf);
            Assert.Equal(0.75f, mark.transform.localScale.x, 3);
            click.OnPointerUp(new PointerEventData());
            Assert.Empty(Game.Sent("TrapOnClick"));

            // At distance 1 the scale is 1, and the click sends TrapOnClick with the trap's name.
            listener.transform.position = new Vector3(1, 0, 0);
            Host.Frame();
            Assert.Equal(1f, mark.transform.localScale.x, 3);
            click.OnPointerUp(new PointerEventData());
            Assert.Equal(new object[] { "trap1" }, Game.Sent("TrapOnClick"));
        }

        [Fact]
        public void TheLoadingHintFollowsTheLanguage()
        {
            // The player loaded by Game.LoadData has a language that gives the first hint text.
            Game.LoadData();
            Text cn = new GameObject("hint").AddComponent<Text>();
            cn.gameObject.AddComponent<SetHintLanguage>().hintTxt = cn;
            Host.Frame();
            Assert.Equal("加载过程不消耗流量！", cn.text);

            // With Language set to en, a newly added hint component gets the English text.
            PrirorioDic.player.Language = "en";
            Text en = new GameObject("hint").AddComponent<Text>();
            en.gameObject.AddComponent<SetHintLanguage>().hintTxt = en;
            Host.Frame();
            Assert.Equal("Loading process does not consume traffic!...", en.text);
        }

        [Fact]
        public void TheScrollKeysMoveTheBarWithinItsEnds()
        {
            Game.Reset();
            TestScrollTest test = new GameObject("scroll").AddComponent<TestScrollTest>();
            test.bar = test.gameObject.AddComponent<Scrollbar>();
            Host.Frame();
            // O raises the bar from 0 to 0.1, and two presses of P bring it down to 0 and no
            // lower.
            Host.PressKey(KeyCode.O);
            Host.Frame();
            Assert.Equal(0.1f, test.bar.value, 4);
            Host.PressKey(KeyCode.P);
            Host.Frame();
            Host.PressKey(KeyCode.P);
            Host.Frame();
            Assert.Equal(0f, test.bar.value);
        }

        [Fact]
        public void DOWhiteTweensThePercentOfItsImagesMaterial()
        {
            Game.Reset();
            GameObject panel = new GameObject("panel");
            Image image = panel.AddComponent<Image>();
            Image child = new GameObject("child").AddComponent<Image>();
            child.transform.SetParent(panel.transform);

            // Half way through the one-second tween, _percent read from the child is near 0.5, and
            // after 1.1 s the parent reads 1.
            image.DOWhite(1f, 1f);
            Host.Seconds(0.5f);
            Assert.InRange(child.material.GetFloat("_percent"), 0.4f, 0.6f);
            Host.Seconds(0.6f);
            Assert.Equal(1f, image.material.GetFloat("_percent"));
            // Parent and child share one material instance, and it is a material of its own rather
            // than the atlas manager's UIColor material.
            Assert.Same(image.material, child.material);
            Assert.NotSame(LuaHelper.GetAtlasManager().GetMaterial("UIColor"), image.material);
        }

        [Fact]
        public void ParticlesOlderThanTheirStartTimeArePulledToTheTarget()
        {
            Game.Reset();
            ParticlePointMove move = new GameObject("particles").AddComponent<ParticlePointMove>();
            move.target = new GameObject("target").AddComponent<RectTransform>();
            move.target.position = new Vector3(10, 0, 0);
            move.speed = 1f;
            move.Play();
            ParticleSystem system = move.GetComponent<ParticleSystem>();
            // The second particle is emitted 0.2 s after the first, so after one more frame only
            // the older one has started moving.
            system.Emit(1);
            Host.Seconds(0.2f);
            system.Emit(1);
            Host.Frame();

            ParticleSystem.Particle[] particles = new ParticleSystem.Particle[2];
            Assert.Equal(2, system.GetParticles(particles));
            // The older particle has moved past x = 1 toward the target at x = 10, and the new one
            // is still at 0.
            Assert.True(particles[0].position.x > 1f);
            Assert.Equal(0f, particles[1].position.x);

            // A system away from the origin keeps its particles in its own space, as it does by default.
            ParticlePointMove moved = new GameObject("moved").AddComponent<ParticlePointMove>();
            moved.transform.position = new Vector3(0, 5, 0);
            moved.target = move.target;
            moved.speed = 1f;
            moved.Play();
            moved.GetComponent<ParticleSystem>().Emit(1);
            Host.Seconds(1);
            moved.GetComponent<ParticleSystem>().GetParticles(particles);
            // After one second the particle sits on the target in the system's own space: world
            // (10, 0, 0) minus the system's (0, 5, 0) gives (10, -5, 0).
            Assert.Equal(new Vector3(10, -5, 0), particles[0].position);
        }

        [Fact]
        public void TheTestWalkerTurnsToItsTargetAndWalksToAClickedCollider()
        {
            Game.Reset();
            GameObject camera = new GameObject("Main Camera");
            // The MainCamera tag is what makes Camera.main return this camera.
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 20, 0);
            GameObject walker = new GameObject("walker");
            walker.AddComponent<NavMeshAgent>();
            GameObject npc = new GameObject("npc");
            npc.transform.SetParent(walker.transform);
            new GameObject("midPointWorld").transform.SetParent(npc.transform);
            TempTest test = walker.AddComponent<TempTest>();
            // The walker stands at (5, 0, 0) facing +x, with its target straight along +z at (5,
            // 0, 5).
            walker.transform.position = new Vector3(5, 0, 0);
            walker.transform.eulerAngles = new Vector3(0, 90, 0);
            test.target = new GameObject("target").transform;
            test.target.position = new Vector3(5, 0, 5);
            Host.Frame();

            // The click turns the walker from facing +x to face its target along +z.
            test.OnPointerClick(null);
            Assert.True((walker.transform.forward - Vector3.forward).magnitude < 0.01f);

            // A click on nothing leaves it standing; a click on a collider sends it there.
            Host.PressMouse(0, camera.GetComponent<Camera>().WorldToScreenPoint(new Vector3(-3, 0, 3)));
            Host.Seconds(1);
            Assert.Equal(new Vector3(5, 0, 0), walker.transform.position);
            GameObject rock = new GameObject("rock");
            rock.AddComponent<SphereCollider>();
            rock.transform.position = new Vector3(-3, 0, 3);
            // The click point is the rock's projected screen position, so the mouse ray meets the
            // rock's collider, and the walker must come within 1 of it within five seconds.
            Host.PressMouse(0, camera.GetComponent<Camera>().WorldToScreenPoint(rock.transform.position));
            Assert.True(Game.RunUntil(() => (walker.transform.position - rock.transform.position).magnitude < 1, 5));
            // The sweep drawn is the last one alone.
            Assert.InRange(DrawHelper.It.sectorsDic[2].Count, 1, 4);
        }

        [Fact]
        public void CircleBuildsItsRingAndTheGhostFadesAndGoes()
        {
            Game.Reset();
            GameObject ring = new GameObject("ring");
            ring.SetActive(false);
            Circle circle = ring.AddComponent<Circle>();
            // Init activates the inactive object and builds the ring between radius 2 and 1.5 over
            // 360 degrees.
            circle.Init(2f, 1.5f, 360f);
            Mesh mesh = ring.GetComponent<MeshFilter>().mesh;
            Assert.True(ring.activeSelf);
            // 122 vertices are 61 outer and inner pairs, and 360 indices are 120 triangles; vertex
            // 0 lies on the outer radius and vertex 1 on the inner.
            Assert.Equal(122, mesh.vertices.Length);
            Assert.Equal(360, mesh.triangles.Length);
            Assert.Equal(2f, mesh.vertices[0].magnitude, 4);
            Assert.Equal(1.5f, mesh.vertices[1].magnitude, 4);

            GameObject ghost = new GameObject("ghost");
            GhostItem item = ghost.AddComponent<GhostItem>();
            item.meshRenderer = ghost.AddComponent<MeshRenderer>();
            item.meshRenderer.material.SetColor("_RimColor", new Color(1, 1, 1, 1));
            // Init(1) fades the rim alpha from 1 to about 0.5 at half time, and after 1.1 s the
            // object is destroyed, which Unity's == null reports as true.
            item.Init(1f);
            Host.Seconds(0.5f);
            Assert.InRange(item.meshRenderer.material.GetColor("_RimColor").a, 0.45f, 0.55f);
            Host.Seconds(0.6f);
            Assert.True(ghost == null);
        }

        [Fact]
        public void LuaSetsAnObjectsPlaceScaleAndAngles()
        {
            Game.Reset();
            GameObject parent = new GameObject("parent");
            parent.transform.position = new Vector3(1, 0, 0);
            GameObject go = new GameObject("icon");
            go.transform.SetParent(parent.transform);
            // With the parent at (1, 0, 0), local (1, 2, 3) is world (2, 2, 3).
            go.SetLocalPosition(1, 2, 3);
            Assert.Equal(new Vector3(2, 2, 3), go.transform.position);
            // SetPostion sets the world position, so world (5, 5, 5) is local (4, 5, 5).
            go.SetPostion(5, 5, 5);
            Assert.Equal(new Vector3(4, 5, 5), go.transform.localPosition);
            go.SetLocalUniscale(2);
            Assert.Equal(new Vector3(2, 2, 2), go.transform.localScale);
            go.transform.SetEulerAngles(0, 90, 0);
            Assert.Equal(90f, go.transform.eulerAngles.y, 3);
            // ResetPosition zeroes the local position and also sets the scale back to one.
            go.ResetPosition();
            Assert.Equal(Vector3.zero, go.transform.localPosition);
            Assert.Equal(Vector3.one, go.transform.localScale);
        }
    }
}
