using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CoreSystem;
using LuaFramework;
using LuaInterface;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Prirorio.Tests
{
    /// <summary>
    /// Puts the game back to a first start between tests (a fresh scene, empty tables, no save), and
    /// plays the host's and the Lua side's parts: frames, clicks and messages.
    /// </summary>
    public static class Game
    {
        public static readonly string Persistent = Path.Combine(Path.GetTempPath(), "prirorio-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>What the game sent to Lua through SendMsgToLua, in order.</summary>
        public static readonly List<KeyValuePair<string, object>> Lua = new List<KeyValuePair<string, object>>();

        static Game()
        {
            Directory.CreateDirectory(Persistent);
            Host.SetPaths(Application.dataPath, Persistent);
        }

        public static void Reset()
        {
            Host.Reset();
            foreach (string entry in Directory.GetFileSystemEntries(Persistent))
            {
                if (Directory.Exists(entry)) Directory.Delete(entry, true); else File.Delete(entry);
            }
            ClearTables();
            AppConst.UpdateMode = false;
            Host.SetPlatform(RuntimePlatform.LinuxPlayer);
            ForLuaHelper.AddLuaFuncForC(new LuaFunction(a => Lua.Add(new KeyValuePair<string, object>((string)a[0], a[1]))), "SendMsgToLua");
            Lua.Clear();
        }

        /// <summary>Empties the tables that loading the game data fills, as before a first start.</summary>
        public static void ClearTables()
        {
            PrirorioDic.dic.Clear();
            PrirorioDic.statisticsDic.Clear();
            PrirorioDic.invariant.Clear();
            Player.player = null;
            ((List<string>)typeof(AtEquip).GetField("allTag", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            VersionHelper.Reset();
        }

        public static void LoadData()
        {
            Reset();
            FileControl.Init();
        }

        /// <summary>A battle on map 0 at difficulty 1, built as the example builds it, once its units have started.</summary>
        public static GameObject Battle()
        {
            LoadData();
            PrirorioDic.player.Difficulty = 1;
            GameObject battle = BattleScene.Build();
            Host.Frames(3);
            return battle;
        }

        public static List<object> Sent(string message)
        {
            return Lua.Where(m => m.Key == message).Select(m => m.Value).ToList();
        }

        public static HeroView Hero(int index) { return HeroView.heroViews[index]; }

        /// <summary>The monster whose unit has the aspect, e.g. Guard or Patrol.</summary>
        public static MonsterView Monster<T>() where T : SyleRel.AspectContainer.IAspect
        {
            return MonsterView.monsterViews.First(v => v.Unit.GetAspect<T>() != null);
        }

        /// <summary>Moves a unit's object and its logic position at once.</summary>
        public static void Place(UnitView view, Vector3 position, float yaw)
        {
            view.GetComponent<UnityEngine.AI.NavMeshAgent>().Warp(position);
            view.transform.eulerAngles = new Vector3(0, yaw, 0);
            view.Unit.position = position;
        }

        /// <summary>Takes a unit out of the fight by parking it far away and stopping its agent.</summary>
        public static void Park(UnitView view)
        {
            Place(view, new Vector3(100 + view.Unit.Id * 5, 0, 100), 0);
            view.GetComponent<UnitAgent>().enabled = false;
        }

        public static void ParkAllMonsters()
        {
            foreach (MonsterView monster in MonsterView.monsterViews.ToArray())
            {
                Park(monster);
            }
        }

        public static void ClickGround(Vector3 point)
        {
            PointerEventData data = new PointerEventData();
            data.pointerCurrentRaycast.worldPosition = point;
            GameObject.Find("Ground").GetComponent<TerrainClicker>().OnPointerClick(data);
        }

        public static void ClickUnit(UnitView view)
        {
            view.GetComponent<UnitClicker>().OnPointerClick(new PointerEventData());
        }

        /// <summary>Runs frames until the condition holds, at most the given seconds; returns whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            for (float t = 0; t < seconds; t += Host.frameLength)
            {
                if (condition())
                {
                    return true;
                }
                Host.Frame();
            }
            return condition();
        }
    }
}
