// Stand-ins for three outside plug-ins: ZipUtil (a native unzip plug-in; hands on to
// System.IO.Compression), TalkingDataAs (an analytics service; logs the event) and Octodiff.Core's
// Patcher (binary delta patching; only a private method that nothing calls uses it, so it refuses).
using System;
using System.Collections.Generic;
using System.IO.Compression;

public static class ZipUtil
{
    public static void Unzip(string zipFilePath, string location)
    {
        ZipFile.ExtractToDirectory(zipFilePath, location, true);
    }
}

public static class TalkingDataAs
{
    public static void EventLabel(string eventId, string label)
    {
        UnityEngine.Debug.Log("[TalkingData] " + eventId + " " + label);
    }

    public static void EventParams(string eventId, string label, Dictionary<string, object> parameters)
    {
        UnityEngine.Debug.Log("[TalkingData] " + eventId + " " + label + " " + MiniJSON.Json.Serialize(parameters));
    }
}

namespace Octodiff.Core
{
    public static class Patcher
    {
        public static void PatchDeltaFile(string basisFilePath, string deltaFilePath, string newFilePath)
        {
            throw new NotSupportedException("Delta patching is not available in this stand-in.");
        }
    }
}

namespace Facebook.Unity
{
    /// <summary>The game imports the namespace and calls nothing from it.</summary>
    public static class FB
    {
    }
}
