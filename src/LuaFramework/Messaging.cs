/*
 * Routes named messages from C# to Lua functions. AppFacade.SendMessageCommand makes sure it has a
 * Message and hands it to the Controller singleton. The Controller looks up the LuaMessageHandlers
 * registered for the message's name and calls OnMessage on each. A handler then calls the one Lua
 * function it holds for that name, passing its table first. A message reaches Lua only when
 * Controller.RegisterViewCommand and LuaMessageHandler.AddListener have both been called for its
 * name.
 */
using System.Collections.Generic;
using LuaInterface;

namespace LuaFramework
{
    /// <summary>A message for the Lua side: its name, its body and, from Lua, the table it came with.</summary>
    public class Message
    {
        public string Name;
        public object Body;
        public LuaTable Table;

        public Message(string name, object body)
        {
            Name = name;
            Body = body;
        }

        public Message(string name, int arg, LuaTable table)
        {
            Name = name;
            // The int argument is stored boxed in Body, with the Lua table kept beside it.
            Body = arg;
            Table = table;
        }
    }

    /// <summary>The Lua functions registered for messages, each with its table.</summary>
    public class LuaMessageHandler
    {
        private Dictionary<string, KeyValuePair<LuaTable, LuaFunction>> m_listeners = new Dictionary<string, KeyValuePair<LuaTable, LuaFunction>>();

        public void AddListener(string message, LuaTable table, LuaFunction func)
        {
            // One function per message name: a second call for the same name replaces the earlier
            // table and function.
            m_listeners[message] = new KeyValuePair<LuaTable, LuaFunction>(table, func);
        }

        public void RemoveListener(string message)
        {
            m_listeners.Remove(message);
        }

        /// <summary>Calls the function registered for the message with its table and the message.</summary>
        public void OnMessage(Message message)
        {
            KeyValuePair<LuaTable, LuaFunction> listener;
            if (m_listeners.TryGetValue(message.Name, out listener))
            {
                // The table goes first, so the Lua function receives it as its first parameter,
                // the way a method called with a colon receives self, and the message second.
                listener.Value.Call(listener.Key, message);
            }
        }
    }

    /// <summary>Which handlers hear which messages.</summary>
    public class Controller
    {
        private static Controller s_instance = new Controller();
        public static Controller Instance { get { return s_instance; } }

        private Dictionary<string, List<LuaMessageHandler>> m_views = new Dictionary<string, List<LuaMessageHandler>>();

        public void RegisterViewCommand(LuaMessageHandler view, string[] messages)
        {
            foreach (string message in messages)
            {
                List<LuaMessageHandler> views;
                if (!m_views.TryGetValue(message, out views))
                {
                    views = new List<LuaMessageHandler>();
                    m_views[message] = views;
                }
                // A handler is listed at most once per message, so registering it twice does not
                // make it hear the message twice.
                if (!views.Contains(view))
                {
                    views.Add(view);
                }
            }
        }

        public void RemoveViewCommand(LuaMessageHandler view, string[] messages)
        {
            foreach (string message in messages)
            {
                List<LuaMessageHandler> views;
                if (m_views.TryGetValue(message, out views))
                {
                    // Removal leaves the message's list in place, possibly empty, and
                    // ExecuteCommand then simply loops over nothing.
                    views.Remove(view);
                }
            }
        }

        public void ExecuteCommand(Message message)
        {
            List<LuaMessageHandler> views;
            if (m_views.TryGetValue(message.Name, out views))
            {
                // Loops over a copy, so a handler may register or remove handlers while the
                // message is being delivered without breaking the loop.
                foreach (LuaMessageHandler view in views.ToArray())
                {
                    view.OnMessage(message);
                }
            }
        }
    }

    public class AppFacade
    {
        private static AppFacade s_instance = new AppFacade();
        public static AppFacade Instance { get { return s_instance; } }

        /// <summary>Hands the message to the handlers registered for its name; a plain body is wrapped in a Message.</summary>
        public void SendMessageCommand(string name, object body)
        {
            // When body is already a Message, its own Name decides who hears it and the name
            // argument goes unused: SendMessageCommand("A", new Message("B", 1)) reaches the
            // handlers for "B".
            Message message = body as Message ?? new Message(name, body);
            Controller.Instance.ExecuteCommand(message);
        }
    }
}
