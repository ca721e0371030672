/*
 * Bridges calls between Lua and C#. Lua registers functions by name, C# reaches Lua through the
 * one registered as "SendMsgToLua", and Lua can post messages into the battle or pause it.
 */
using PRIRORIO.Battle;
using LuaInterface;
using SyleRel.Notifications;
using System.Collections.Generic;

public static class ForLuaHelper
{
    private static LuaFunction sendMsgToLua = null;
    public static Dictionary<string, LuaFunction> luaFuncList = new Dictionary<string, LuaFunction>();
    public static void SendMsgToLua(string msg, object args)
    {
        if (null == sendMsgToLua)
        {
            // Looked up on first use and cached. If it is absent, nothing is cached, so a later
            // registration is still found; once it is cached, a new registration under the same
            // name does not replace it.
            luaFuncList.TryGetValue("SendMsgToLua", out sendMsgToLua);
            if (null == sendMsgToLua)
            {
                UnityEngine.Debug.LogError("sendMsgToLua未注册");
                return;
            }
        }
        sendMsgToLua.Call(msg, args);
    }
    public static bool AddLuaFuncForC(LuaFunction luaFunc, string funcName)
    {
        // Overwrites any function already registered under that name.
        luaFuncList[funcName] = luaFunc;
        return true;
    }
    public static bool SendMessageToC(string msg,object arg)
    {
        BattleManager.Instance.PostNotification(msg, arg);
        return true;
    }
    public static bool PauseGameLogic(bool isPause)
    {
        // Returns false when no battle view exists, so nothing is paused.
        if (null==BattleGroundView.Instance)
        {
            return false;
        }
        BattleGroundView.Instance.OnPause(isPause);
        return true;
    }
}
