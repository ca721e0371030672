/*
 * Tests the launch path. A GameManager is added to a fresh object, then frames run until the game
 * data has loaded. On the way, the pack is extracted into Util.DataPath, the stored version is
 * checked against the pack, and in update mode the pack is fetched from a local UpdateServer.
 * Every test starts with Game.Reset, which wipes the persistent folder, empties the static tables
 * and turns update mode off. Start clears only the tables, so files written by one Start are still
 * there for a second Start in the same test. The file also covers the message bridge to Lua, Lua
 * timers and VersionHelper.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using CoreSystem;
using LuaFramework;
using LuaInterface;
using UnityEngine;
using Xunit;

namespace Prirorio.Tests
{
    public class LauncherTests
    {
        /// <summary>
        /// The shipped pack, used as the source for the fake device folder and the fake server.
        /// </summary>
        static readonly string Pack = Path.Combine(Application.streamingAssetsPath, "StreamingAssets.zip");

        /// <summary>Starts the game as a device does and runs until the game data is loaded.</summary>
        static GameManager Start()
        {
            // Only the tables are cleared, not the persistent folder, so a test can start twice
            // and see what the first start left behind.
            Game.ClearTables();
            GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
            Assert.True(Game.RunUntil(() =>
            {
                // RunUntil measures its budget in frames of Host.frameLength, not wall-clock time.
                // The short sleep gives work outside the frame loop real time to move on.
                System.Threading.Thread.Sleep(1);
                // Player.player is set once the data load finishes, so this is the signal that
                // startup is complete.
                return Player.player != null;
            }, 20));
            return manager;
        }

        [Fact]
        public void FirstStartExtractsThePackAndLoadsTheGameData()
        {
            Game.Reset();
            Start();
            // The zipDone marker and files.txt both appear in the data folder only after
            // extraction has finished.
            Assert.True(File.Exists(Util.DataPath + "zipDone"));
            Assert.True(File.Exists(Util.DataPath + "files.txt"));
            Assert.Equal("1.0.0", VersionHelper.ResVersion);
            // A non-empty monster table shows that the extracted data was actually read into
            // PrirorioDic.
            Assert.NotEmpty(PrirorioDic.invariant["monster"]);
        }

        [Fact]
        public void ASecondStartOfTheSameVersionExtractsNothing()
        {
            Game.Reset();
            Start();
            // This file is not part of the pack. It survives only if the second start leaves the
            // data folder alone.
            File.WriteAllText(Util.DataPath + "kept.txt", "x");
            Start();
            Assert.True(File.Exists(Util.DataPath + "kept.txt"));
        }

        [Fact]
        public void APackOfAnotherVersionIsExtractedAgain()
        {
            Game.Reset();
            Start();
            // An older stored version no longer matches the pack's 1.0.0, so the next start must
            // clear the data folder and extract again.
            File.WriteAllText(Util.DataPath + "ResVersion.txt", "0.9.0");
            File.WriteAllText(Util.DataPath + "kept.txt", "x");
            Start();
            Assert.False(File.Exists(Util.DataPath + "kept.txt"));
            // After extracting again, the stored version is rewritten from the pack.
            Assert.Equal("1.0.0", File.ReadAllText(Util.DataPath + "ResVersion.txt"));
        }

        [Fact]
        public void UnzipWithPathReportsProgressAndSkipsAnEntryOutsideTheFolder()
        {
            Game.Reset();
            string zip = Path.Combine(Game.Persistent, "pack.zip");
            using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                // The pack holds two entries, so each one is worth 50 percent of the progress.
                using (StreamWriter w = new StreamWriter(archive.CreateEntry("a.txt").Open())) w.Write("a");
                // This entry resolves to the parent of the output folder, which is
                // Game.Persistent. It must not be written there.
                using (StreamWriter w = new StreamWriter(archive.CreateEntry("../outside.txt").Open())) w.Write("b");
            }
            string folder = Path.Combine(Game.Persistent, "out");
            Directory.CreateDirectory(folder);
            List<object> progress = new List<object>();
            // The handler gets the Message as its second argument, and only its Body is recorded.
            LuaMessageHelper.RegisterMessage("UpdateExtract", new LuaTable(), new LuaFunction(a => progress.Add(((Message)a[1]).Body)));
            try
            {
                GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
                Coroutine unzip = manager.StartCoroutine(new ResourceUnzipper(manager).UnzipWithPath(zip, folder + "/", null));
                // Whether the wait succeeds is not asserted here; the checks below decide the
                // outcome.
                Game.RunUntil(() => progress.Contains("Extracting ..."), 5);
            }
            finally
            {
                // The handler is unregistered even on failure, so later tests do not feed this
                // list.
                LuaMessageHelper.UnregisterMessage("UpdateExtract");
            }
            Assert.Equal("a", File.ReadAllText(Path.Combine(folder, "a.txt")));
            Assert.False(File.Exists(Path.Combine(Game.Persistent, "outside.txt")));
            // Integers and the "Extracting ..." text are kept, and any other text is dropped. For
            // the two entries the percentages are 50 and then 100, so the skipped entry still
            // counts toward progress.
            Assert.Equal(new object[] { 50, 100, "Extracting ..." }, progress.Where(p => !(p is string) || (string)p == "Extracting ...").Take(3).ToArray());
        }

        [Fact]
        public void AnAndroidStartReadsThePackOnceAndSkipsAnEntryOutsideTheFolder()
        {
            Game.Reset();
            string assets = Path.Combine(Game.Persistent, "android");
            string resources = Path.Combine(assets, "Resources");
            string zip = Path.Combine(assets, "StreamingAssets", "StreamingAssets.zip");
            Directory.CreateDirectory(Path.GetDirectoryName(zip));
            // Resources is linked rather than copied, so the fake device folder still finds the
            // real game resources.
            Directory.CreateSymbolicLink(resources, Path.Combine(Application.dataPath, "Resources"));
            File.Copy(Pack, zip);
            using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Update))
            {
                // The pack is updated in place to add an entry that escapes the output folder.
                using (StreamWriter w = new StreamWriter(archive.CreateEntry("../outside.txt").Open())) w.Write("b");
            }
            List<object> progress = new List<object>();
            LuaMessageHelper.RegisterMessage("UpdateExtract", new LuaTable(), new LuaFunction(a => progress.Add(((Message)a[1]).Body)));
            string dataPath = Application.dataPath;
            // With dataPath pointing at the fake folder and the platform set to Android, startup
            // takes the device route.
            Host.SetPaths(assets, Game.Persistent);
            Host.SetPlatform(RuntimePlatform.Android);
            try
            {
                Start();
            }
            finally
            {
                // The real paths are restored and the link removed even if startup fails, because
                // later tests depend on them.
                Host.SetPaths(dataPath, Game.Persistent);
                Directory.Delete(resources);
                LuaMessageHelper.UnregisterMessage("UpdateExtract");
            }
            Assert.Equal("1.0.0", VersionHelper.ResVersion);
            Assert.False(File.Exists(Path.Combine(Game.Persistent, "outside.txt")));
            // Exactly three integer percentage reports are expected for this pack.
            Assert.Equal(3, progress.Count(p => p is int));
            Assert.Contains("Extracting ...", progress);
        }

        static int FreePort()
        {
            // Port 0 makes the system pick a free loopback port. The listener is stopped so that
            // UpdateServer can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static UpdateServer Serve(string version)
        {
            // The server folder holds the pack under stream/ and the advertised version in
            // version.txt.
            string folder = Path.Combine(Game.Persistent, "server");
            Directory.CreateDirectory(Path.Combine(folder, "stream"));
            File.Copy(Pack, Path.Combine(folder, "stream", "StreamingAssets.zip"), true);
            File.WriteAllText(Path.Combine(folder, "version.txt"), version);
            int port = FreePort();
            // Points the game at the local server and turns update mode on. Game.Reset turns
            // update mode off again for the next test.
            AppConst.WebUrl = "http://127.0.0.1:" + port + "/moc/";
            AppConst.UpdateMode = true;
            return new UpdateServer(folder, port);
        }

        [Fact]
        public void UpdateModeAsksTheServerAndDownloadsThePack()
        {
            Game.Reset();
            using (Serve("2.0.0$market"))
            {
                Start();
                // version.bin can appear after the data has loaded, so the test waits for it
                // separately.
                Assert.True(Game.RunUntil(() =>
                {
                    System.Threading.Thread.Sleep(1);
                    return File.Exists(Application.persistentDataPath + "/version.bin");
                }, 20));
            }
            // The server's version string is stored exactly as it was sent, including the part
            // after the $.
            Assert.Equal("2.0.0$market", File.ReadAllText(Application.persistentDataPath + "/version.bin"));
            Assert.True(File.Exists(Application.persistentDataPath + "/StreamingAssets.zip"));
            Assert.True(File.Exists(Util.DataPath + "zipDone"));
            // The data still reports 1.0.0 because the downloaded pack is the shipped pack.
            Assert.Equal("1.0.0", VersionHelper.ResVersion);
        }

        [Fact]
        public void UpdateModeResumesAPartialDownload()
        {
            Game.Reset();
            byte[] pack = File.ReadAllBytes(Pack);
            // A .zxt file holding the first half of the pack stands for an interrupted download.
            File.WriteAllBytes(Application.persistentDataPath + "/StreamingAssets.zxt", pack.Take(pack.Length / 2).ToArray());
            using (Serve("1.0.0"))
            {
                Start();
            }
            // A byte-for-byte match with the pack shows that the second half was fetched and
            // joined onto the first half.
            Assert.Equal(pack, File.ReadAllBytes(Application.persistentDataPath + "/StreamingAssets.zip"));
            Assert.True(File.Exists(Util.DataPath + "files.txt"));
            // With the server advertising 1.0.0, this run writes no version.bin.
            Assert.False(File.Exists(Application.persistentDataPath + "/version.bin"));
        }

        [Fact]
        public void UpdateModeLoadsADownloadThatIsAlreadyComplete()
        {
            Game.Reset();
            // A .zxt file that already holds the whole pack needs no more bytes and should end up
            // as the .zip.
            File.Copy(Pack, Application.persistentDataPath + "/StreamingAssets.zxt");
            using (Serve("1.0.0"))
            {
                Start();
            }
            Assert.Equal(File.ReadAllBytes(Pack), File.ReadAllBytes(Application.persistentDataPath + "/StreamingAssets.zip"));
            Assert.True(File.Exists(Util.DataPath + "files.txt"));
        }

        [Fact]
        public void UpdateModeStartsAPartialDownloadAgainWhenTheServerSendsItWhole()
        {
            Game.Reset();
            byte[] pack = File.ReadAllBytes(Pack);
            File.WriteAllBytes(Application.persistentDataPath + "/StreamingAssets.zxt", pack.Take(pack.Length / 2).ToArray());
            using (UpdateServer server = Serve("1.0.0"))
            {
                // The server now answers a range request with the full body. The result must still
                // equal the pack, not half of it followed by the whole.
                server.IgnoresRange = true;
                Start();
            }
            Assert.Equal(pack, File.ReadAllBytes(Application.persistentDataPath + "/StreamingAssets.zip"));
        }

        [Fact]
        public void UpdateModeRetriesADownloadThatFails()
        {
            byte[] pack = File.ReadAllBytes(Pack);
            // -1 sets Refuses. 0 and half the pack length set CutAt, so the cases are a refused
            // request, a cut at byte 0 and a cut at the middle. Each case must still end with the
            // complete pack.
            foreach (long cut in new long[] { -1, 0, pack.Length / 2 })
            {
                Game.Reset();
                using (UpdateServer server = Serve("1.0.0"))
                {
                    server.Refuses = cut < 0;
                    server.CutAt = cut;
                    Start();
                }
                Assert.Equal(pack, File.ReadAllBytes(Application.persistentDataPath + "/StreamingAssets.zip"));
            }
        }

        [Fact]
        public void SendMsgToLuaLogsAnErrorWhenLuaRegisteredNothing()
        {
            Game.Reset();
            // Both the cached function and luaFuncList are emptied, so SendMsgToLua finds nothing
            // to call.
            FieldInfo cached = typeof(ForLuaHelper).GetField("sendMsgToLua", BindingFlags.NonPublic | BindingFlags.Static);
            object kept = cached.GetValue(null);
            cached.SetValue(null, null);
            ForLuaHelper.luaFuncList.Clear();
            List<string> errors = new List<string>();
            Application.LogCallback log = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
            Application.logMessageReceived += log;
            try
            {
                ForLuaHelper.SendMsgToLua("CombatOver", false);
            }
            finally
            {
                Application.logMessageReceived -= log;
                // The cached function is put back even on failure.
                cached.SetValue(null, kept);
            }
            // With nothing registered, the call logs exactly one error.
            Assert.Single(errors);
            // Reset registers the recording SendMsgToLua function again, so the next send reaches
            // Game.Lua.
            Game.Reset();
            ForLuaHelper.SendMsgToLua("CombatOver", true);
            Assert.Equal(new object[] { true }, Game.Sent("CombatOver"));
        }

        [Fact]
        public void ARegisteredLuaHandlerHearsItsMessagesUntilUnregistered()
        {
            Game.Reset();
            LuaTable table = new LuaTable();
            List<object[]> heard = new List<object[]>();
            LuaMessageHelper.RegisterMessage("OpenShop", table, new LuaFunction(a => heard.Add(a)));
            LuaMessageHelper.SendMessage("OpenShop", "agentia1");
            LuaMessageHelper.SendMessage("CloseShop", "agentia1");
            LuaMessageHelper.UnregisterMessage("OpenShop");
            LuaMessageHelper.SendMessage("OpenShop", "prop1");

            Assert.Single(heard);
            // The handler gets the registered table as its first argument and the Message as its
            // second.
            Assert.Same(table, heard[0][0]);
            // Only the first OpenShop is heard. CloseShop has no handler, and the second OpenShop
            // comes after unregistering.
            Assert.Equal("agentia1", ((Message)heard[0][1]).Body);
        }

        [Fact]
        public void ALuaTimerTicksEachFrameUntilItsFunctionIsGone()
        {
            Game.Reset();
            Directory.CreateDirectory(Util.DataPath);
            GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
            int ticks = 0;
            LuaFunction func = new LuaFunction(a => ticks++);
            manager.AddTimer(func);
            Host.Frames(3);
            func.Dispose();
            Host.Frames(3);
            // Three frames give three ticks. Once the function is disposed, the timer stops
            // calling it.
            Assert.Equal(3, ticks);
        }

        [Fact]
        public void VersionHelperReadsTheExtractedVersionAndPatchIndex()
        {
            Game.Reset();
            Directory.CreateDirectory(Util.DataPath);
            // The trailing line break is trimmed from the version that is read back.
            File.WriteAllText(Util.DataPath + "ResVersion.txt", "1.2.3\r\n");
            File.WriteAllText(Util.DataPath + "PatchIndex.txt", "7");
            Assert.Equal("1.2.3", VersionHelper.ResVersion);
            Assert.Equal("7", VersionHelper.PatchIndex);
        }
    }
}
