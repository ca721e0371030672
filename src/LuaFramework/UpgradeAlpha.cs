/*
 * Prepares local game resources at startup. CheckUpgrade starts a version query and, alongside it,
 * decides whether the persistent data folder must be rebuilt. A rebuild wipes the folder, fetches
 * a resource zip over resumable HTTP, unzips it, writes a marker file and then hands off to
 * GameManager.OnResourceInited. All coroutines run on the GameManager passed in, and progress text
 * goes out as UpdateDownload and UpdateExtract commands. PatchToIndex applies a manifest of
 * deletes, new files and binary deltas to the same folder, and downloadFlag links Download, which
 * sets it, to StreamingAssetsDownload, which loops until it is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.IO;
using UnityEngine;

namespace LuaFramework
{
    public class UpgradeAlpha : IUpgrade
    {
        /// <summary>
        /// Marker created only after a full extraction; if it is absent, CheckExtractResource
        /// rebuilds the data folder.
        /// </summary>
        private const string ZIP_FLAG_NAME = "zipDone";

        private GameManager m_gameManager;
        private int m_retryCount = 0;
        /// <summary>
        /// Set while PatchToIndex installs a patch, and cleared if the patch download fails.
        /// </summary>
        private bool m_curVersionFlag = false;
        /// <summary>
        /// Becomes 1 only when Download has moved a complete file into place. Nothing here resets
        /// it, so once it is set, later StreamingAssetsDownload calls skip downloading.
        /// </summary>
        private int downloadFlag = 0;

        public UpgradeAlpha(GameManager gameManager)
        {
            m_gameManager = gameManager;
        }

        #region IUpgrade 接口
        public void CheckUpgrade()
        {
            Debug.Log("检查版本!");
            TalkingDataAs.EventLabel("CheckVersion","Start");

            CheckForceUpgrade();
        }

        public void CheckForceUpgrade()
        {
            m_retryCount++;
            m_gameManager.StartCoroutine(OnCheckForceUpgrade());
        }
        #endregion

        /// <summary>
        /// Asks the server whether a newer app build exists, sending the app version, bundle
        /// identifier and lowercased device model. A network error ends the check quietly. Only a
        /// non-empty reply containing a '$' is saved, replacing version.bin in persistentDataPath.
        /// Write errors are caught after the file is closed, so a failed write does not stop
        /// startup.
        /// </summary>
        IEnumerator CheckVersionUpgrade()
        {
            if (Util.NetAvailable)
            {
                TalkingDataAs.EventLabel("CheckVersion","NetAvailableSucess");
                string url = string.Format("{0}?version={1}&id={2}&dm={3}", AppConst.WebUrl + "version/", VersionHelper.AppVersion, Application.identifier, SystemInfo.deviceModel.ToLower());

                WWW www = new WWW(url);
                yield return www;
                if (www.error != null)
                {
                    yield break;
                }
                if (string.Empty != www.text)
                {
                    if (www.text.Contains("$"))
                    {
                        string verfile = Application.persistentDataPath + "/version.bin";
                        FileStream file = null;
                        try
                        {
                            File.Delete(verfile);
                            file = File.OpenWrite(verfile);
                            using(var writer = new StreamWriter(file))
                            {
                                writer.Write(www.text);
                                TalkingDataAs.EventLabel("CheckVersion","NewVersionGot");
                                Debug.Log("New version is avalibale from market!");
                            }
                            file.Close();
                        }
                        catch (Exception)
                        {
                            if (file != null)
                            {
                                file.Close();
                            }
                        }
                    }
                }
            }
            else
            {
                TalkingDataAs.EventLabel("CheckVersion","NetAvailableFailure");
            }
        }

        /// <summary>
        /// Starts the version query without waiting for it, so the query and the resource check
        /// below run side by side.
        /// </summary>
        IEnumerator OnCheckForceUpgrade()
        {
            StartCoroutine(CheckVersionUpgrade());
            Debug.Log("CheckExtractResource()");
            TalkingDataAs.EventLabel("CheckExtractResource","Start");
            CheckExtractResource();
            yield break;
        }

        /// <summary>
        /// Data counts as present only if the folder, the marker and files.txt all exist. If it is
        /// present, a recorded ResVersion that differs from Application.version forces a rebuild,
        /// while a missing ResVersion is treated as current. Example: ResVersion 1.0.2 with app
        /// version 1.0.3 rebuilds, but no ResVersion.txt goes straight to OnUpgradeResource.
        /// </summary>
        public void CheckExtractResource()
        {
            Debug.Log("CheckExtractResource:" + Util.DataPath + "files.txt");
            bool resexist = Directory.Exists(Util.DataPath) && File.Exists(Util.DataPath + ZIP_FLAG_NAME) && File.Exists(Util.DataPath + "files.txt");
            if (resexist)
            {
                if (VersionHelper.ResVersion != null && VersionHelper.ResVersion != Application.version)
                {
                    // With the marker gone, a rebuild that is cut short leaves the folder
                    // unmarked, so the next check rebuilds again.
                    if (File.Exists(Util.DataPath + ZIP_FLAG_NAME))
                    {
                        File.Delete(Util.DataPath + ZIP_FLAG_NAME);
                    }
                    Debug.Log("1:StartCoroutine(OnExtractResource());");
                    StartCoroutine(OnExtractResource());
                }
                else
                {
                    Debug.Log("2:StartCoroutine(OnUpgradeResource());");
                    StartCoroutine(OnUpgradeResource());
                }
            }
            else
            {
                Debug.Log("3:StartCoroutine(OnExtractResource());");
                StartCoroutine(OnExtractResource());
            }
        }

        /// <summary>
        /// Fetches the resource archive into persistentDataPath unless StreamingAssets.zip is
        /// already there. It downloads under a .zxt name, which Download renames to .zip once the
        /// size matches. A failed attempt is retried after two seconds with a visible attempt
        /// count, with no limit, until downloadFlag becomes 1.
        /// </summary>
        private IEnumerator StreamingAssetsDownload()
        {
            string resPath = Application.persistentDataPath + "/";
            string zipPath = resPath + "StreamingAssets.zip";
            Debug.Log("Path:"+zipPath);
            if (!File.Exists(zipPath))
            {
                Debug.Log("Path:" + Application.persistentDataPath + "/StreamingAssets.zxt");
                int retryCount = 0;
                while(true)
                {
                    if(downloadFlag<1)
                    {
                        // Yielding the inner coroutine makes this loop wait for Download to finish
                        // before it reads downloadFlag.
                        yield return m_gameManager.StartCoroutine(Download("StreamingAssets.zxt", 
                            Application.persistentDataPath + "/StreamingAssets.zxt", 
                            AppConst.WebUrl + "stream/StreamingAssets.zip"
                            , ".zip"
                            , ".zxt"
                            , Application.persistentDataPath
                            , Application.persistentDataPath
                        ));
                        if (downloadFlag != 1)
                        {
                            m_gameManager.SendMessageCommand("UpdateDownload", "Download error, retrying " + ++retryCount);
                            yield return new WaitForSeconds(2);
                        } else
                        {
                            break;
                        }
                    } else
                    {
                        break;
                    }
                }
            }
            yield break;
        }

        /// <summary>
        /// Rebuilds the data folder from scratch. The wipe, download, unzip and .meta cleanup run
        /// in that order, and the marker is created last, so only a complete pass leaves the folder
        /// marked as ready.
        /// </summary>
        IEnumerator OnExtractResource()
        {
            long beginTime = 0, elapseTime = 0;

            string dataPath = Util.DataPath;
            string resPath = Util.AppContentPath();
            // Deletes every file and subfolder but keeps the folder itself.
            if (Directory.Exists(dataPath))
            {
                DirectoryInfo dataDir = new DirectoryInfo(dataPath);
                foreach (FileInfo i in dataDir.GetFiles())
                {
                    File.Delete(i.FullName);
                }
                foreach (DirectoryInfo d in dataDir.GetDirectories())
                {
                    Directory.Delete(d.FullName,true);
                }
            }
            else
            {
                Directory.CreateDirectory(dataPath);
            }

            string infile = resPath + "files.txt";
            string outfile = dataPath + "files.txt";
            if (File.Exists(outfile))
            {
                File.Delete(outfile);
            }

            TalkingDataAs.EventLabel("StreamingAssetsDownload","Start");
            beginTime = Util.GetTimeStamp(false);
            // Waiting here keeps the unzip from starting before the archive exists; the elapsed
            // time is then reported as the consume parameter.
            yield return StartCoroutine(StreamingAssetsDownload());
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic["consume"] = Util.GetTimeStamp(false) - beginTime;
            TalkingDataAs.EventParams("StreamingAssetsDownload","Time",dic);
            TalkingDataAs.EventLabel("StreamingAssetsDownload", "Done");

            TalkingDataAs.EventLabel("ExtractResource","Start");
            ResourceUnzipperAlpha resourceunzipper = new ResourceUnzipperAlpha(m_gameManager);
            yield return StartCoroutine(resourceunzipper.UnZip());
            TalkingDataAs.EventLabel("ExtractResource","UnZip");

            m_gameManager.SendMessageCommand("UpdateExtract", "PLS wait ...");
            // Every file ending in .meta, at any depth under the data folder, is deleted; all
            // other files stay.
            string[] files = Directory.GetFiles(dataPath, "*.*", SearchOption.AllDirectories);
            for (int i = 0; i < files.Length; i++)
            {
                if (files[i].EndsWith(".meta"))
                {
                    File.Delete(files[i]);
                }
            }
            File.Create(Util.DataPath + ZIP_FLAG_NAME).Close();
            // Unity runs a started coroutine up to its first yield at once, so OnResourceInited
            // has already run by the time the Done event is sent.
            yield return new WaitForSeconds(0.1f);

            StartCoroutine(OnUpgradeResource());
            TalkingDataAs.EventLabel("ExtractResource","Done");
        }

        /// <summary>
        /// Final hand-off for both the rebuild path and the keep-data path; the game continues from
        /// GameManager.OnResourceInited.
        /// </summary>
        IEnumerator OnUpgradeResource()
        {
            m_gameManager.OnResourceInited();
            yield break;
        }

        /// <summary>
        /// Installs the patch that moves resources from prePatchIndex to newPatchIndex. The archive
        /// prePatchIndex-newPatchIndex.zip is fetched for the current platform and app version and
        /// unpacked into a temporary folder. Its update.manifest is then applied to Util.DataPath
        /// one entry per frame.
        /// </summary>
        IEnumerator PatchToIndex(string prePatchIndex, string newPatchIndex)
        {
            m_gameManager.SendMessageCommand("UpdateDownload", string.Format("开始安装补丁{0}-{1}", prePatchIndex, newPatchIndex));

            m_curVersionFlag = true;

            string patchFile = string.Format("{0}-{1}.zip", prePatchIndex, newPatchIndex);
            string patchUrl = string.Format("{0}/patch/{1}/v_{2}/{3}", AppConst.WebUrl + "internal/", VersionHelper.Platform, VersionHelper.AppVersion, patchFile);
            WWW www = new WWW(patchUrl);
            yield return www;
            if (www.error != null)
            {
                m_gameManager.SendMessageCommand("UpdateDownload", string.Format("安装补丁{0}-{1}下载失败", prePatchIndex, newPatchIndex));
                m_curVersionFlag = false;
                yield break;
            }

            // The download is kept in the temporary cache only until it has been unzipped.
            patchFile = Application.temporaryCachePath + "/" + patchFile;
            if (File.Exists(patchFile))
            {
                File.Delete(patchFile);
            }
            var patchWriter = File.Create(patchFile);
            patchWriter.Write(www.bytes, 0, www.bytes.Length);
            patchWriter.Close();

            yield return new WaitForEndOfFrame();

            // A random folder name keeps leftovers of an earlier run from mixing with this patch;
            // the .delta sibling holds patched outputs until they replace the originals.
            string patchRoot = string.Format("{0}/{1}.{2}.patch", Application.temporaryCachePath, "PRIRORIOClient", Path.GetRandomFileName());
            var dirInfo = new DirectoryInfo(patchRoot);
            if (dirInfo.Exists)
            {
                dirInfo.Delete(true);
            }
            dirInfo.Create();

            string deltaRoot = patchRoot + ".delta";
            dirInfo = new DirectoryInfo(deltaRoot);
            if (dirInfo.Exists)
            {
                dirInfo.Delete(true);
            }
            dirInfo.Create();

            ZipUtil.Unzip(patchFile, patchRoot);
            File.Delete(patchFile);

            // Each manifest line is op|path, and mod lines add |md5 of the patched result; blank
            // lines are skipped. Example: del|lua/a.lua deletes DataPath + lua/a.lua if that file
            // exists.
            string[] fileList = File.ReadAllLines(patchRoot + "/update.manifest");
            for (int i = 0; i < fileList.Length; ++i)
            {
                string fileName = fileList[i];
                if (fileName == string.Empty)
                    continue;

                // Both slash kinds become the platform separator before splitting, so paths
                // written with either one resolve locally; the | separator is untouched.
                fileName = fileName.Replace('\\', Path.DirectorySeparatorChar);
                fileName = fileName.Replace('/', Path.DirectorySeparatorChar);
                string[] tokens = fileName.Split('|');
                string oper = tokens[0].Trim();
                if (oper == "del")
                {
                    string path = Util.DataPath + tokens[1].Trim();
                    FileInfo fileInfo = new FileInfo(path);
                    if (fileInfo.Exists)
                    {
                        fileInfo.Delete();
                    }
                }
                else if (oper == "new")
                {
                    string path = tokens[1].Trim();
                    string dstPath = Util.DataPath + path;
                    DirectoryInfo dir = new FileInfo(dstPath).Directory;
                    // A new file may sit in a folder that does not exist yet, so the parent is
                    // created first, and an existing file is replaced.
                    if (!dir.Exists) dir.Create();
                    FileInfo fileInfo = new FileInfo(dstPath);
                    if (fileInfo.Exists) fileInfo.Delete();
                    File.Copy(patchRoot + "/" + path, dstPath);
                }
                else if (oper == "mod")
                {
                    string path = tokens[1].Trim();
                    string dstPath = Util.DataPath + path;
                    // A file that already has the target hash was patched before, so the delta is
                    // not applied a second time; this lets an interrupted patch run again.
                    if (string.Equals(Util.md5file(dstPath), tokens[2].Trim()))
                    {
                        Debug.LogWarning("跳过已更新文件");
                        continue;
                    }
                    string patchSrc = patchRoot + "/" + path + ".delta";
                    string patchDst = deltaRoot + "/" + Path.GetRandomFileName();
                    // The result goes to a separate file while the current file is read as the
                    // basis, and only then replaces it.
                    Octodiff.Core.Patcher.PatchDeltaFile(dstPath, patchSrc, patchDst);
                    File.Delete(dstPath);
                    File.Move(patchDst, dstPath);
                }
                else
                {
                    // Any other operation ends the coroutine here, before the temporary folders
                    // are deleted and before the completion message.
                    yield break;
                }
                Debug.Log("fileName=" + fileName);

                yield return new WaitForEndOfFrame();
            }

            // Cleanup and the completion message happen only after every manifest line has been
            // handled.
            Directory.Delete(patchRoot, true);
            Directory.Delete(deltaRoot, true);
            m_gameManager.SendMessageCommand("UpdateDownload", string.Format("开始安装补丁{0}-{1}完成！", prePatchIndex, newPatchIndex));
        }

        /// <summary>
        /// UpgradeAlpha is not a component, so its coroutines are owned and run by the GameManager.
        /// </summary>
        private Coroutine StartCoroutine(IEnumerator enumerator)
        {
            return m_gameManager.StartCoroutine(enumerator);
        }

        /// <summary>
        /// Downloads url into the file name, resuming if possible, and then renames the file. A
        /// HEAD request supplies the total length; if that length is unknown or zero, nothing is
        /// written. An existing partial file is extended from its end with a Range request.
        /// </summary>
        IEnumerator Download(string fileName, string name, string url ,string Filesuffix ,string Temporarysuffix,string Temporarypath,string Installpath)
        {
            long lStartPos = 0;
            double totalLen = 0;

            try
            {
                HttpWebRequest headRequest = (HttpWebRequest)WebRequest.CreateDefault(new Uri(url));
                headRequest.Method = "HEAD";
                HttpWebResponse headResponse = (HttpWebResponse)headRequest.GetResponse();
                if (headResponse.StatusCode == HttpStatusCode.OK)
                {
                    totalLen = headResponse.ContentLength;
                }
                headResponse.Close();
            } catch (Exception ex)
            {
                Debug.LogError("Download ContentLength error:" + ex.ToString());
            }

            if (totalLen > 0)
            {
                FileStream fs = null;
                if (File.Exists(name))
                {
                    fs = File.OpenWrite(name);
                    lStartPos = fs.Length;
                    // OpenWrite starts at offset 0, so seeking by the file length from Current
                    // places writes at the end.
                    fs.Seek(lStartPos, SeekOrigin.Current);
                }
                else
                {
                    fs = new FileStream(name, FileMode.Create);
                    lStartPos = 0;
                }
                Debug.Log("totalLen=" + totalLen + " lStartPos=" + lStartPos);
                // A file already as long as the server copy skips the request and goes straight to
                // the size check and rename.
                if (lStartPos < totalLen)
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    if (lStartPos > 0)
                    {
                        request.AddRange((int)lStartPos);
                    }

                    double readSize = lStartPos;
                    HttpWebResponse hts = null;
                    try
                    {
                        hts = (HttpWebResponse)request.GetResponse();
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Download error:" + ex.ToString());
                        fs.Close();
                        yield break;
                    }


                    // A full-body reply must match the HEAD length exactly; otherwise the attempt
                    // ends and the caller's retry loop runs again.
                    if (hts.StatusCode == HttpStatusCode.OK)
                    {
                        //服务器返回整个文件时从头写起。
                        fs.SetLength(0);
                        readSize = 0;
                        if (totalLen != hts.ContentLength)
                        {
                            Debug.LogError("Download ContentLength " + totalLen + " != " + hts.ContentLength);
                            hts.Close();
                            fs.Close();
                            yield break;
                        }
                    }
                    else
                    {
                        Debug.Log("Download StatusCode = " + hts.StatusCode);
                        // Other statuses, such as 206 Partial Content for a resumed request, are
                        // logged, and after one frame the body is appended.
                        yield return false;
                    }
                    Debug.Log("totalLen=" + totalLen + "  status=" + hts.StatusCode);
                    Stream ns = hts.GetResponseStream();
                    byte[] nbytes = new byte[8192];
                    int nReadSize = 0;

                    try
                    {
                        nReadSize = ns.Read(nbytes, 0, nbytes.Length);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Download error:" + ex.ToString());
                    }

                    // Copies 8 KB chunks and yields a frame after each one. Progress counts bytes
                    // already on disk, so a resumed file starts above zero: 512000 of 1024000
                    // bytes sends 50, and 123456 of 1000000 sends 12.3. A read or write error ends
                    // the loop and leaves the partial file for the next attempt.
                    while (nReadSize > 0)
                    {
                        try
                        {
                            fs.Write(nbytes, 0, nReadSize);
                            readSize += nReadSize;
                            double Percent = (readSize / totalLen) * 100;
                            string perStr = "" + System.Math.Round(Percent, 1);
                            m_gameManager.SendMessageCommand("UpdateDownload", perStr);
                            nReadSize = ns.Read(nbytes, 0, nbytes.Length);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("Download error:" + ex.ToString());
                            nReadSize = 0;
                        }
                        yield return false;
                    }

                    ns.Close();
                }
                fs.Close();

                // Example from StreamingAssetsDownload: .../StreamingAssets.zxt loses its last
                // extension and gains .zip, and the path swap leaves the folder unchanged because
                // both paths are persistentDataPath.
                string changeName = name.Substring(0, name.LastIndexOf("."));
                //更改后置名。
                changeName += Filesuffix;
                //修改路径。
                changeName = changeName.Replace(Temporarypath, Installpath);
                if (File.Exists(name))
                {
                    fs = File.OpenRead(name);
                    long filesize = fs.Length;
                    fs.Close();
                    // Only a file of exactly the advertised size is moved and marked as success; a
                    // shorter file keeps its temporary name so it can be resumed.
                    if (filesize == totalLen && totalLen > 0 )
                    {
                        Debug.Log(name);
                        Debug.Log(changeName);
                        
                        try
                        {
                            File.Move(name, changeName);
                            downloadFlag = 1;
                        } catch (Exception ex)
                        {
                            Debug.LogError("Download move file error:" + ex.ToString());                            
                        }
                    }
                    else
                    {
                        Debug.LogError("Download move file error: size "+filesize+"<"+totalLen);
                    }
                }

            }

        }

    }
}
