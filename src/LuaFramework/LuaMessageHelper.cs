/*
 * Bridges scripted messages onto the app's messaging. Sends wrap a name and payload in a Message
 * and dispatch it through AppFacade. Registrations add a Lua callback to one shared handler and
 * subscribe that handler with Controller under the message name.
 */
using LuaInterface;
using UnityEngine;

namespace LuaFramework {
    public static class LuaMessageHelper {
        //用来注册和发送消息的 handler
        private static LuaMessageHandler handler = new LuaMessageHandler();

        public static void SendMessage(string message, int arg, LuaTable table) {
            Message msg = new Message(message, arg, table);
            AppFacade.Instance.SendMessageCommand(message, msg);

            msg = null;
            // The Lua table is disposed as soon as SendMessageCommand returns, so receivers should
            // not rely on it afterwards.
            if(table != null) {
                table.Dispose();
            }
        }

        public static void SendMessage(string message, object obj) {
            Message msg = new Message(message, obj);
            AppFacade.Instance.SendMessageCommand(message, msg);
            msg = null;
        }

        public static void RegisterMessage(string message, LuaTable table, LuaFunction func) {
            handler.AddListener(message, table, func);
            Controller.Instance.RegisterViewCommand(handler, new string[] { message });
        }

        /// <summary>
        /// Removes the listener and the Controller subscription for this name only; other names
        /// stay on the shared handler.
        /// </summary>
        public static void UnregisterMessage(string message) {
            handler.RemoveListener(message);
            Controller.Instance.RemoveViewCommand(handler, new string[] { message });
        }
    }
}
