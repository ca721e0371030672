// The engine's frame loop, which Unity runs itself and which here the host (the example, a test)
// calls: Host.Frame() advances one frame; Host.PressKey and Host.PressMouse give input for one
// frame; Host.SetPaths and Host.Reset prepare a run. Everything the loop calls on the game's
// components (Awake, Start, Update, coroutines, Invoke, LateUpdate, OnDestroy, trigger and 2D
// collision messages) is found by name, private methods included.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static List<GameObject> s_objects = new List<GameObject>();
        internal static List<Invocation> s_invokes = new List<Invocation>();
        internal static List<KeyValuePair<Object, float>> s_pendingDestroy = new List<KeyValuePair<Object, float>>();
        internal static List<Action> s_frameActions = new List<Action>();

        internal class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float due;
        }

        /// <summary>The fixed unscaled length of one frame, in seconds.</summary>
        public static float frameLength = 1f / 30f;

        public static void SetPaths(string dataPath, string persistentDataPath)
        {
            Application.s_dataPath = dataPath;
            Application.s_persistentDataPath = persistentDataPath;
        }

        public static void SetPlatform(RuntimePlatform platform) { Application.s_platform = platform; }

        public static void PressKey(KeyCode key) { Input.s_keys.Add(key); }

        public static void PressMouse(int button, Vector3 screenPosition)
        {
            Input.s_buttons.Add(button);
            Input.mousePosition = screenPosition;
        }

        /// <summary>Destroys the scene's objects (their OnDestroy runs), then clears the clock and all pending work.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.m_destroyed && go.transform.parent == null)
                {
                    try
                    {
                        DestroyNow(go);
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("OnDestroy failed during reset: " + e.Message);
                    }
                }
            }
            s_objects.Clear();
            s_invokes.Clear();
            s_pendingDestroy.Clear();
            s_frameActions.Clear();
            Time.Reset();
            DG.Tweening.DOTween.s_tweens.Clear();
            Physics.s_triggerPairs.Clear();
            Physics.s_collisionPairs.Clear();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        public static void Seconds(float seconds)
        {
            Frames((int)Math.Ceiling(seconds / frameLength));
        }

        /// <summary>
        /// Unlike Unity, FixedUpdate is never called here, and trigger and collision messages go
        /// out through Physics.DispatchContacts after Update and the coroutines, where Unity sends
        /// them in its physics step before Update.
        /// </summary>
        public static void Frame()
        {
            Time.Advance(frameLength);

            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (!mb.m_started && Alive(mb))
                {
                    mb.m_started = true;
                    Call(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.m_started && Alive(mb))
                {
                    Call(mb, "Update");
                }
            }
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                foreach (Coroutine co in mb.m_coroutines.ToArray())
                {
                    // A disabled behaviour's coroutines pause here, and an inactive object's are
                    // kept and resume when it is reactivated; in Unity, disabling the behaviour
                    // does not stop its coroutines, and deactivating the object stops them for
                    // good.
                    if (!co.m_done && Alive(mb) && co.Ready())
                    {
                        co.Step();
                    }
                }
                mb.m_coroutines.RemoveAll(c => c.m_done);
            }
            foreach (Invocation inv in s_invokes.ToArray())
            {
                if (inv.due <= Time.time)
                {
                    s_invokes.Remove(inv);
                    if (!inv.target.m_destroyed && inv.target.gameObject.activeInHierarchy)
                    {
                        Call(inv.target, inv.method);
                    }
                }
            }
            foreach (Action action in s_frameActions.ToArray())
            {
                s_frameActions.Remove(action);
                action();
            }
            DG.Tweening.DOTween.Advance();
            foreach (GameObject go in s_objects.ToArray())
            {
                AI.NavMeshAgent agent = go.m_destroyed ? null : go.GetComponent<AI.NavMeshAgent>();
                if (agent != null && agent.enabled && go.activeInHierarchy)
                {
                    agent.Step(Time.deltaTime);
                }
            }
            Physics.DispatchContacts();
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.m_started && Alive(mb))
                {
                    Call(mb, "LateUpdate");
                }
            }
            foreach (KeyValuePair<Object, float> pending in s_pendingDestroy.ToArray())
            {
                if (pending.Value <= Time.time)
                {
                    s_pendingDestroy.Remove(pending);
                    DestroyNow(pending.Key);
                }
            }
            Input.s_keys.Clear();
            Input.s_buttons.Clear();
        }

        static bool Alive(MonoBehaviour mb)
        {
            return !mb.m_destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.m_destroyed && go.activeInHierarchy)
                {
                    foreach (Component c in go.m_components.ToArray())
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb != null && !mb.m_destroyed)
                        {
                            list.Add(mb);
                        }
                    }
                }
            }
            return list;
        }

        internal static void Register(GameObject go)
        {
            go.m_inScene = true;
            s_objects.Add(go);
        }

        internal static void ScheduleDestroy(Object obj, float due)
        {
            s_pendingDestroy.Add(new KeyValuePair<Object, float>(obj, due));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.m_children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.m_components.ToArray())
                {
                    DestroyComponent(c);
                }
                go.m_destroyed = true;
                if (go.transform.m_parent != null)
                {
                    go.transform.m_parent.m_children.Remove(go.transform);
                }
                s_objects.Remove(go);
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                DestroyComponent(comp);
                comp.gameObject.m_components.Remove(comp);
                return;
            }
            obj.m_destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.m_awoken && !mb.m_destroyed)
            {
                // Unity calls OnDisable before OnDestroy on an enabled behaviour; this stub calls
                // only OnDestroy.
                Call(mb, "OnDestroy");
            }
            c.m_destroyed = true;
        }

        /// <summary>Wakes the active objects of a tree that is in the scene; a prefab template stays asleep.</summary>
        internal static void AwakeTree(GameObject go)
        {
            if (!go.m_inScene)
            {
                return;
            }
            foreach (Component c in go.m_components.ToArray())
            {
                AwakeComponent(c);
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    AwakeTree(child.gameObject);
                }
            }
        }

        internal static void AwakeComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !mb.m_awoken)
            {
                mb.m_awoken = true;
                // Unity calls OnEnable right after Awake on an enabled behaviour; nothing here
                // ever calls OnEnable.
                Call(mb, "Awake");
            }
        }

        static Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

        /// <summary>The most derived method of that name, public or not, taking no argument or the given ones.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + "." + name + "/" + argCount;
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
            }
            s_methods[key] = found;
            return found;
        }

        internal static void Call(Component target, string method, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), method, args.Length);
            if (m == null)
            {
                return;
            }
            try
            {
                object result = m.Invoke(target, args);
                IEnumerator routine = result as IEnumerator;
                MonoBehaviour mb = target as MonoBehaviour;
                if (routine != null && mb != null)
                {
                    // Any message that returns an IEnumerator becomes a coroutine here, Update and
                    // Awake included, whereas Unity does not run Update or Awake as coroutines.
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                // An exception from a message is rethrown to the host and ends the rest of the
                // frame, while Unity logs it and carries on with the other scripts.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>Calls the method on every live behaviour of the object, as a message.</summary>
        internal static void SendToAll(GameObject go, string method, params object[] args)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is MonoBehaviour && !c.m_destroyed)
                {
                    Call(c, method, args);
                }
            }
        }
    }

    public sealed class Coroutine
    {
        internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        object m_wait;

        internal Coroutine(IEnumerator routine)
        {
            m_stack.Push(routine);
        }

        internal bool Ready()
        {
            WaitForSeconds seconds = m_wait as WaitForSeconds;
            if (seconds != null)
            {
                return Time.time >= seconds.m_until;
            }
            Coroutine nested = m_wait as Coroutine;
            if (nested != null)
            {
                return nested.m_done;
            }
            WWW www = m_wait as WWW;
            if (www != null)
            {
                return www.isDone;
            }
            // Every other yielded value, null and WaitForEndOfFrame included, resumes at the next
            // frame's coroutine pass, whereas Unity resumes WaitForEndOfFrame at the end of the
            // same frame.
            return true;
        }

        internal void Step()
        {
            while (m_stack.Count > 0)
            {
                IEnumerator top = m_stack.Peek();
                if (!top.MoveNext())
                {
                    m_stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator)
                {
                    m_stack.Push((IEnumerator)current);
                    continue;
                }
                WaitForSeconds seconds = current as WaitForSeconds;
                if (seconds != null)
                {
                    seconds.m_until = Time.time + seconds.m_seconds;
                }
                m_wait = current;
                return;
            }
            m_done = true;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;
        internal float m_until;

        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    /// <summary>Resumes on the next frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// This grows by the fixed unscaled frame length on each frame rather than by wall-clock
        /// time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale = 1f;

        internal static void Advance(float unscaled)
        {
            deltaTime = unscaled * timeScale;
            time += deltaTime;
            realtimeSinceStartup += unscaled;
        }

        internal static void Reset()
        {
            time = 0;
            deltaTime = 0;
            timeScale = 1f;
        }
    }
}
