// Stand-in for Unity's runtime services: Application, Screen, SystemInfo, Input, KeyCode,
// RuntimePlatform, Debug (writes to the console and to Application.logMessageReceived), Gizmos
// (does nothing), Resources (reads Assets/Resources), TextAsset, WWW (a real HTTP GET, or a local
// file by its path or a file:// URL) and the Tooltip and RequireComponent attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        WP8Player = 20,
    }

    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
    }

    public static class Application
    {
        internal static string s_dataPath;
        internal static string s_persistentDataPath;
        /// <summary>
        /// The platform is always LinuxPlayer unless s_platform is changed, whereas Unity reports
        /// the platform actually running.
        /// </summary>
        internal static RuntimePlatform s_platform = RuntimePlatform.LinuxPlayer;

        static Application()
        {
            // Unity's Mono runtime carries the legacy code pages, which DotNetZip reads zip entry names with.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        /// <summary>The repository's Assets folder, found from the working directory upwards.</summary>
        public static string dataPath
        {
            get
            {
                // Unity fixes this path at startup. Here it is the first Assets folder found from
                // the working directory upwards. If none is found it stays null, and the search
                // runs again on the next read.
                if (s_dataPath == null)
                {
                    for (DirectoryInfo dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
                    {
                        if (Directory.Exists(Path.Combine(dir.FullName, "Assets")))
                        {
                            s_dataPath = Path.Combine(dir.FullName, "Assets").Replace('\\', '/');
                            break;
                        }
                    }
                }
                return s_dataPath;
            }
        }

        public static string persistentDataPath
        {
            get
            {
                if (s_persistentDataPath == null)
                {
                    // Unity uses a per-company and per-product folder in the user's data. Here it
                    // is a fixed folder in the system temp directory, created on first read.
                    s_persistentDataPath = Path.Combine(Path.GetTempPath(), "Prirorio").Replace('\\', '/');
                    Directory.CreateDirectory(s_persistentDataPath);
                }
                return s_persistentDataPath;
            }
        }

        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
        public static string temporaryCachePath { get { return Path.GetTempPath().TrimEnd('/', '\\'); } }
        public static RuntimePlatform platform { get { return s_platform; } }
        public static string version = "1.0.0";
        public static string identifier = "com.prirorio.game";
        public static int targetFrameRate = -1;
        public static bool runInBackground;

        internal static void Log(string message, LogType type)
        {
            (type == LogType.Log ? Console.Out : Console.Error).WriteLine(message);
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                // The stack trace argument is always empty here, while Unity passes one.
                handler(message, string.Empty, type);
            }
        }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Linux Stand-in"; } }
    }

    public enum KeyCode
    {
        O = 111,
        P = 112,
        F1 = 282,
        F2 = 283,
        F5 = 286,
        F6 = 287,
    }

    public static class Input
    {
        internal static HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        internal static HashSet<int> s_buttons = new HashSet<int>();

        public static Vector3 mousePosition;

        public static bool GetKeyDown(KeyCode key) { return s_keys.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return s_buttons.Contains(button); }
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Log(Convert.ToString(message), LogType.Log); }
        public static void LogWarning(object message) { Application.Log(Convert.ToString(message), LogType.Warning); }
        public static void LogError(object message) { Application.Log(Convert.ToString(message), LogType.Error); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; private set; }
    }

    /// <summary>
    /// Reads Assets/Resources/&lt;path&gt;.&lt;ext&gt;: a .prefab file gives a GameObject template, a text
    /// file a TextAsset; nothing there gives null.
    /// </summary>
    public static class Resources
    {
        static readonly string[] s_textExtensions = { ".json", ".txt", ".xml", ".bytes" };

        public static Object Load(string path)
        {
            string root = Path.Combine(Application.dataPath, "Resources", path);
            if (File.Exists(root + ".prefab"))
            {
                return Prefab.LoadTemplate(root + ".prefab", Path.GetFileName(path));
            }
            foreach (string ext in s_textExtensions)
            {
                if (File.Exists(root + ext))
                {
                    return new TextAsset(File.ReadAllText(root + ext)) { name = Path.GetFileName(path) };
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        /// <summary>
        /// Does nothing here, while Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
    }

    /// <summary>A real HTTP GET, done in the background; a coroutine yielding it waits until it is done.</summary>
    public class WWW
    {
        Task m_task;

        public WWW(string url)
        {
            m_task = Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("file://") || !url.Contains("://"))
                    {
                        bytes = File.ReadAllBytes(url.StartsWith("file://") ? new Uri(url).LocalPath : url);
                        return;
                    }
                    using (HttpClient client = new HttpClient())
                    {
                        HttpResponseMessage response = await client.GetAsync(url);
                        bytes = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode)
                        {
                            error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
                    bytes = new byte[0];
                }
            });
        }

        public bool isDone { get { return m_task.IsCompleted; } }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes); } }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;

        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }
}
