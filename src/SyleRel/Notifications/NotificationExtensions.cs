using System;
using System.Collections.Generic;

namespace SyleRel.Notifications
{
    /// <summary>
    /// A process-wide notification centre. An observer added with a sender hears only that
    /// sender's posts of the name; one added without a sender hears every post of the name. A
    /// handler takes the sender and the args.
    /// </summary>
    public static class NotificationExtensions
    {
        /// <summary>Stands for "any sender" in the table.</summary>
        static readonly object s_anySender = new object();

        static Dictionary<string, Dictionary<object, List<Action<object, object>>>> s_table =
            new Dictionary<string, Dictionary<object, List<Action<object, object>>>>();

        class SenderComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) { return ReferenceEquals(x, y); }
            public int GetHashCode(object obj) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj); }
        }

        public static void PostNotification(this object sender, string notificationName)
        {
            PostNotification(sender, notificationName, null);
        }

        /// <summary>
        /// Handlers for this sender run first, then those for any sender. The lists are copied
        /// first, so a handler added or removed during the post takes effect from the next post.
        /// </summary>
        public static void PostNotification(this object sender, string notificationName, object args)
        {
            Dictionary<object, List<Action<object, object>>> senders;
            if (!s_table.TryGetValue(notificationName, out senders))
            {
                return;
            }
            List<Action<object, object>> handlers;
            List<Action<object, object>> calls = new List<Action<object, object>>();
            if (sender != null && senders.TryGetValue(sender, out handlers))
            {
                calls.AddRange(handlers);
            }
            if (senders.TryGetValue(s_anySender, out handlers))
            {
                calls.AddRange(handlers);
            }
            foreach (Action<object, object> handler in calls)
            {
                handler(sender, args);
            }
        }

        public static void AddObserver(this object observer, Action<object, object> handler, string notificationName)
        {
            AddObserver(observer, handler, notificationName, null);
        }

        /// <summary>The same handler is added once per name and sender.</summary>
        public static void AddObserver(this object observer, Action<object, object> handler, string notificationName, object sender)
        {
            Dictionary<object, List<Action<object, object>>> senders;
            if (!s_table.TryGetValue(notificationName, out senders))
            {
                senders = new Dictionary<object, List<Action<object, object>>>(new SenderComparer());
                s_table[notificationName] = senders;
            }
            object key = sender ?? s_anySender;
            List<Action<object, object>> handlers;
            if (!senders.TryGetValue(key, out handlers))
            {
                handlers = new List<Action<object, object>>();
                senders[key] = handlers;
            }
            if (!handlers.Contains(handler))
            {
                handlers.Add(handler);
            }
        }

        public static void RemoveObserver(this object observer, Action<object, object> handler, string notificationName)
        {
            RemoveObserver(observer, handler, notificationName, null);
        }

        /// <summary>Removes the handler added under this name and the same sender, or any sender when none is given.</summary>
        public static void RemoveObserver(this object observer, Action<object, object> handler, string notificationName, object sender)
        {
            Dictionary<object, List<Action<object, object>>> senders;
            List<Action<object, object>> handlers;
            if (s_table.TryGetValue(notificationName, out senders) && senders.TryGetValue(sender ?? s_anySender, out handlers))
            {
                handlers.Remove(handler);
                if (handlers.Count == 0)
                {
                    senders.Remove(sender ?? s_anySender);
                }
            }
        }
    }
}
