namespace LuaFramework
{
    public static class AppConst
    {
        public static string AppName = "Prirorio";

        /// <summary>The update server; runs and tests point it at the stand-in on this machine.</summary>
        public static string WebUrl = "http://203.0.113.10/moc/";

        /// <summary>True to ask the update server and download the pack (UpgradeAlpha).</summary>
        public static bool UpdateMode = false;
    }
}
