// Stand-in for the behaviac behaviour-tree runtime. btload reads <Workspace.FilePath>/<name>.xml (a
// relative FilePath is taken from the project folder, the parent of Application.dataPath, as in
// the Unity editor); btexec runs one tick of the current tree. The tree format is this stand-in's
// own plain XML: Selector and Sequence nodes, Condition (a bool method) and Action (a method
// returning EBTStatus, bool or nothing), each naming a public method of the agent, with its
// arguments in "args", comma-separated. A Condition with not="true" succeeds when the method
// returns false. A Selector tries its children from the first on every tick, so a higher branch
// takes over from a running one. A Sequence with a running child goes on from that child on the
// next tick: the Actions before it are not run again, but its Conditions are checked again.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace behaviac
{
    public enum EBTStatus
    {
        BT_INVALID,
        BT_SUCCESS,
        BT_FAILURE,
        BT_RUNNING,
    }

    public static class Debug
    {
        public static void LogWarning(object message) { UnityEngine.Debug.LogWarning(message); }
    }

    public class Workspace
    {
        public enum EFileFormat
        {
            EFF_xml = 1,
        }

        static Workspace s_instance = new Workspace();
        public static Workspace Instance { get { return s_instance; } }

        public string FilePath { get; set; }
        public EFileFormat FileFormat { get; set; }
        public bool IsExecAgents { get; set; }

        public void DebugUpdate() { }

        internal Dictionary<string, XElement> m_trees = new Dictionary<string, XElement>();

        internal XElement Load(string name)
        {
            string folder = FilePath ?? string.Empty;
            if (!Path.IsPathRooted(folder))
            {
                folder = Path.Combine(Path.GetDirectoryName(UnityEngine.Application.dataPath.TrimEnd('/')), folder);
            }
            string file = Path.Combine(folder, name + ".xml");
            XElement tree;
            if (!m_trees.TryGetValue(file, out tree) && File.Exists(file))
            {
                tree = XElement.Load(file);
                m_trees[file] = tree;
            }
            return tree;
        }
    }

    public class Agent : UnityEngine.MonoBehaviour
    {
        Dictionary<string, XElement> m_loaded = new Dictionary<string, XElement>();
        XElement m_current;

        public bool btload(string relativePath)
        {
            XElement tree = Workspace.Instance.Load(relativePath);
            if (tree == null)
            {
                return false;
            }
            m_loaded[relativePath] = tree;
            return true;
        }

        public void btsetcurrent(string relativePath)
        {
            m_current = m_loaded[relativePath];
            m_running.Clear();
        }

        public EBTStatus btexec()
        {
            if (m_current == null)
            {
                return EBTStatus.BT_INVALID;
            }
            return Tick(m_current.Elements().First());
        }

        Dictionary<XElement, int> m_running = new Dictionary<XElement, int>();

        EBTStatus Tick(XElement node)
        {
            List<XElement> children = node.Elements().ToList();
            int running;
            switch (node.Name.LocalName)
            {
                case "Selector":
                    m_running.TryGetValue(node, out running);
                    for (int i = 0; i < children.Count; i++)
                    {
                        EBTStatus s = Tick(children[i]);
                        if (s == EBTStatus.BT_FAILURE)
                        {
                            continue;
                        }
                        if (m_running.ContainsKey(node) && running != i)
                        {
                            Reset(children[running]);
                        }
                        if (s == EBTStatus.BT_RUNNING)
                        {
                            m_running[node] = i;
                        }
                        else
                        {
                            m_running.Remove(node);
                        }
                        return s;
                    }
                    Reset(node);
                    return EBTStatus.BT_FAILURE;
                case "Sequence":
                    m_running.TryGetValue(node, out running);
                    for (int i = 0; i < children.Count; i++)
                    {
                        if (i < running && children[i].Name.LocalName != "Condition")
                        {
                            continue;
                        }
                        EBTStatus s = Tick(children[i]);
                        if (s == EBTStatus.BT_RUNNING)
                        {
                            m_running[node] = i;
                            return s;
                        }
                        if (s != EBTStatus.BT_SUCCESS)
                        {
                            Reset(node);
                            return s;
                        }
                    }
                    Reset(node);
                    return EBTStatus.BT_SUCCESS;
                case "Condition":
                    bool result = (bool)Invoke(node);
                    bool negate = (string)node.Attribute("not") == "true";
                    return result != negate ? EBTStatus.BT_SUCCESS : EBTStatus.BT_FAILURE;
                case "Action":
                    object ret = Invoke(node);
                    if (ret is EBTStatus)
                    {
                        return (EBTStatus)ret;
                    }
                    if (ret is bool)
                    {
                        return (bool)ret ? EBTStatus.BT_SUCCESS : EBTStatus.BT_FAILURE;
                    }
                    return EBTStatus.BT_SUCCESS;
                default:
                    throw new InvalidDataException("Unknown behaviour tree node " + node.Name.LocalName);
            }
        }

        void Reset(XElement node)
        {
            m_running.Remove(node);
            foreach (XElement child in node.Elements())
            {
                Reset(child);
            }
        }

        object Invoke(XElement node)
        {
            string name = (string)node.Attribute("method");
            string args = (string)node.Attribute("args");
            string[] parts = string.IsNullOrEmpty(args) ? new string[0] : args.Split(',');
            MethodInfo method = GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parts.Length);
            if (method == null)
            {
                throw new MissingMethodException(GetType().Name, name);
            }
            ParameterInfo[] ps = method.GetParameters();
            object[] values = new object[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                values[i] = Convert.ChangeType(parts[i].Trim(), ps[i].ParameterType, CultureInfo.InvariantCulture);
            }
            return method.Invoke(this, values);
        }
    }
}
