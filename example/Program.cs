// The start. Unity is not here, so this does the engine's part: it starts the game through its
// GameManager (which extracts the resource pack and loads the game data), acts where the Lua side
// would before a battle (the profile's choices and a Lua function that prints what the game sends
// to Lua), builds the battle scene's objects and plays a fixed span of the battle with no input.
using System;
using CoreSystem;
using LuaFramework;
using LuaInterface;
using UnityEngine;

public static class BattleScene
{
    /// <summary>Starts the game as it starts on a device and runs frames until the game data is loaded.</summary>
    public static void StartGame()
    {
        new GameObject("GameManager").AddComponent<GameManager>();
        for (int i = 0; i < 300 && Player.player == null; i++)
        {
            Host.Frame();
        }
        if (Player.player == null)
        {
            throw new InvalidOperationException("The game data did not load.");
        }
    }

    /// <summary>The objects that the battle scene holds and the battle finds by name, then the battle itself.</summary>
    public static GameObject Build()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 20, 2);
        new GameObject("CMvcam1").AddComponent<Cinemachine.CinemachineVirtualCamera>();
        new GameObject("CMVcam2").AddComponent<Cinemachine.CinemachineVirtualCamera>();
        new GameObject("e_clickEft").AddComponent<Animator>();
        new GameObject("AudioListener");
        new GameObject("Ground").AddComponent<TerrainClicker>();

        GameObject battle = new GameObject("Battle");
        battle.AddComponent<BattleManager>();
        battle.AddComponent<BattleGroundView>();
        return battle;
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 30f;
        BattleScene.StartGame();

        // The Lua side: it hears what the game sends, and picks the battle's difficulty, map and heroes.
        ForLuaHelper.AddLuaFuncForC(new LuaFunction(a => Console.WriteLine("[Lua] " + a[0] + " " + Describe(a[1]))), "SendMsgToLua");
        PrirorioDic.player.Difficulty = 1;
        PrirorioDic.player.MapId = 0;

        BattleScene.Build();
        Host.Seconds(seconds);

        foreach (HeroView hero in HeroView.heroViews)
        {
            Console.WriteLine(string.Format("{0}: HP {1}/{2} at {3}", hero.Unit.name, hero.Unit.CurHp, hero.Unit.MaxHp, hero.transform.position));
        }
        Console.WriteLine(string.Format("{0} monsters standing after {1} s", MonsterView.monsterViews.Count, seconds));
    }

    /// <summary>What Lua would see of a value: a plain value as it is, an object by its public fields.</summary>
    static string Describe(object value)
    {
        if (value == null || value is string || value.GetType().IsPrimitive)
        {
            return Convert.ToString(value);
        }
        System.Collections.Generic.List<string> fields = new System.Collections.Generic.List<string>();
        foreach (System.Reflection.FieldInfo field in value.GetType().GetFields())
        {
            fields.Add(field.Name + "=" + field.GetValue(value));
        }
        return "{" + string.Join(", ", fields) + "}";
    }
}
