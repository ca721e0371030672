using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using UnityEngine;

namespace LuaFramework
{
    public static class Util
    {
        /// <summary>The writable data folder, ending with '/'.</summary>
        public static string DataPath
        {
            get { return Application.persistentDataPath + "/" + AppConst.AppName.ToLower() + "/"; }
        }

        /// <summary>The folder of the bundled resource pack, ending with '/'.</summary>
        public static string AppContentPath()
        {
            return Application.streamingAssetsPath + "/";
        }

        public static string md5file(string file)
        {
            using (FileStream stream = File.OpenRead(file))
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLower();
            }
        }

        public static bool NetAvailable
        {
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }

        /// <summary>Now since 1970 UTC, in seconds or in milliseconds.</summary>
        public static long GetTimeStamp(bool inSeconds)
        {
            DateTimeOffset now = DateTimeOffset.UtcNow;
            return inSeconds ? now.ToUnixTimeSeconds() : now.ToUnixTimeMilliseconds();
        }
    }
}
