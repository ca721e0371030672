/*
 * Supplies version data for update checks. It gives the app version from Unity, the resource
 * version and patch index read from text files in Util.DataPath and cached, and a platform name
 * used in patch URLs. Reset drops the cached values so the next read sees rewritten files.
 */
using UnityEngine;
using System.IO;
using LuaFramework;

public class VersionHelper
{
    public static void Reset()
    {
        s_resVersion = null;
        s_patchIndex = null;
    }

    static public string AppVersion { get { return Application.version; } }

    /// <summary>
    /// Reads ResVersion.txt with CRLF pairs removed and surrounding whitespace trimmed. It returns
    /// null while the file is missing, and because null is not cached, each access checks the file
    /// again.
    /// </summary>
    static public string ResVersion
    {
        get
        {
            if (s_resVersion == null)
            {
                if (File.Exists(Util.DataPath + "ResVersion.txt"))
                {
                    s_resVersion = File.ReadAllText(Util.DataPath + "ResVersion.txt").Replace("\r\n", string.Empty).Trim();
                }
            }
            return s_resVersion;
        }
    }

    static public string PatchIndex {
        get
        {
            if (s_patchIndex == null)
            {
                if (File.Exists(Util.DataPath + "PatchIndex.txt"))
                {
                    s_patchIndex = File.ReadAllText(Util.DataPath + "PatchIndex.txt").Replace("\r\n", string.Empty).Trim();
                }
            }
            return s_patchIndex;
        }
    }

    static string s_resVersion;
    static string s_patchIndex;

    static public string Platform {
        get
        {
            switch (Application.platform)
            {
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.WindowsPlayer:
                // Windows Phone counts as windows and iPhone as macosx, so iOS shares the macOS
                // segment of the patch URL; any other platform, such as Linux, gets unknown.
                case RuntimePlatform.WP8Player:
                    return "windows";
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.IPhonePlayer:
                    return "macosx";
                case RuntimePlatform.Android:
                    return "android";
                default:
                    return "unknown";
            }
        }
    }
}
