/*
 * Decides at start-up whether the writable resource directory must be rebuilt from the bundled
 * archive, then tells the GameManager that resources are ready. CheckUpgrade leads to
 * CheckForceUpgrade, which starts a coroutine that calls CheckExtractResource.
 * CheckExtractResource extracts again when the data directory, the "zipDone" marker or files.txt
 * is missing, or when the recorded resource version differs from the app version; otherwise it
 * goes straight to OnResourceInited. PatchToIndex downloads a patch zip and applies its
 * update.manifest of del, new and mod lines to the data directory. Every coroutine runs on the
 * GameManager through the private StartCoroutine wrapper.
 */
using Octodiff.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace LuaFramework
{
public class Upgrade : IUpgrade
{
    /// <summary>
    /// This file is written only after a full extraction, so its presence means an extraction
    /// finished.
    /// </summary>
    private const string ZIP_FLAG_NAME = "zipDone";
    
    private GameManager m_gameManager;

    private int m_retryCount = 0;
    private bool m_curVersionFlag = false;


    public Upgrade(GameManager gameManager)
    {
        m_gameManager = gameManager;
    }

	public void CheckUpgrade(){
		CheckForceUpgrade();
	}

    public void CheckForceUpgrade()
    {
        // Counts every check attempt before the coroutine starts.
        ++m_retryCount;
        m_gameManager.StartCoroutine(OnCheckForceUpgrade());

    }
    private IEnumerator OnCheckForceUpgrade()
    {
        Debug.Log("Identifier " + Application.identifier);
		CheckExtractResource();
        yield break;
    }

	public void CheckExtractResource()
	{
		bool isExists =  System.IO.Directory.Exists(Util.DataPath) &&
			System.IO.File.Exists(Util.DataPath + ZIP_FLAG_NAME) &&
			System.IO.File.Exists(Util.DataPath + "files.txt");


		if (isExists) {
            Debug.Log("What a fuck +++" + VersionHelper.ResVersion + " === " + Application.version);
            // A null ResVersion counts as matching, so extraction is skipped and initialization
            // goes ahead.
            if (VersionHelper.ResVersion != null && VersionHelper.ResVersion != Application.version) {
				// The marker is removed before extracting again, so an interrupted extraction is
				// retried on the next launch.
				if (File.Exists(Util.DataPath + ZIP_FLAG_NAME)) {
					File.Delete (Util.DataPath + ZIP_FLAG_NAME);
				}

				StartCoroutine(OnExtractResource());
				return;
			}

			StartCoroutine(OnUpgradeResource());

		} else {
            Debug.Log("What a fuck 2 +++" + isExists);
			StartCoroutine(OnExtractResource());
		}
	}

	IEnumerator OnExtractResource() 
	{
		string dataPath = Util.DataPath; 				//游戏包资源目录
		string resPath = Util.AppContentPath();			//初始资源目录

		// The contents are cleared but the directory itself is kept; if it is missing it is
		// created so the unzipper has a target.
		if (Directory.Exists(dataPath)) {
			DirectoryInfo di = new DirectoryInfo(dataPath);
			FileInfo[] files = di.GetFiles();
			foreach (FileInfo file in files) {
				File.Delete(file.FullName);
			}
			DirectoryInfo[] dirs = di.GetDirectories();
			foreach (DirectoryInfo dir in dirs) {
				Directory.Delete (dir.FullName, true);
			}
		} else {
			Directory.CreateDirectory (dataPath);
		}

		string infile = resPath + "files.txt";
		string outfile = dataPath + "files.txt";
		if (File.Exists(outfile)) {
			File.Delete(outfile); 
		}

		ResourceUnzipper resourceunzipper = new ResourceUnzipper (m_gameManager);
		// Control waits here until the whole archive has been extracted.
		yield return StartCoroutine (resourceunzipper.UnZip ());

		//删除.meta
		string[] allFiles = Directory.GetFiles(dataPath,"*.*",SearchOption.AllDirectories);


		// Any .meta files copied out of the archive are removed from the data directory tree.
		for(int i = 0;i < allFiles.Length;i++){
			if(allFiles[i].EndsWith(".meta")){
				File.Delete(allFiles[i]);
			}
		}

		// The marker is written only after extraction and cleanup, and Close releases the handle
		// that File.Create returns.
		File.Create(Util.DataPath + ZIP_FLAG_NAME).Close();

		yield return new WaitForSeconds(0.1f);

		// Initialization always follows extraction, so both branches of CheckExtractResource end
		// in OnResourceInited.
		StartCoroutine(OnUpgradeResource());
	}

	IEnumerator OnUpgradeResource() {
        m_gameManager.OnResourceInited();
        yield break;
	}

    private IEnumerator PatchToIndex(string prePatchIndex, string newPatchIndex)
    {
        m_gameManager.SendMessageCommand("UpdateDownload", string.Format("开始安装补丁{0}-{1}", prePatchIndex, newPatchIndex));
        // The flag is cleared again only when the download fails.
        m_curVersionFlag = true;

        //获取补丁包
        string patchFile = string.Format("{0}-{1}.zip", prePatchIndex, newPatchIndex);

		// The URL is built as WebUrl + "internal/", then "/patch/", the platform, "v_" plus the
		// app version, and the file name; for indexes 3 and 4 it ends with
		// "v_{AppVersion}/3-4.zip".
		string patchUrl = string.Format("{0}/patch/{1}/v_{2}/{3}", AppConst.WebUrl + "internal/", VersionHelper.Platform, VersionHelper.AppVersion, patchFile);

        WWW www = new WWW(patchUrl);
		yield return www;

        if (www.error != null)
        {
            m_gameManager.SendMessageCommand("UpdateDownload", string.Format("安装补丁{0}-{1}下载失败", prePatchIndex, newPatchIndex));
            m_curVersionFlag = false;
            yield break;
        }

        // The downloaded bytes are written to the temp cache and replace any earlier copy of the
        // same name.
        patchFile = Application.temporaryCachePath + "/" + patchFile;
        if (File.Exists(patchFile))
            File.Delete(patchFile);
        FileStream patchWriter = File.Create(patchFile);
        patchWriter.Write(www.bytes, 0, www.bytes.Length);
        patchWriter.Close();

        yield return new WaitForEndOfFrame();
        
        //解压补丁包
		string patchRoot = string.Format("{0}/{1}.{2}.patch", Application.temporaryCachePath, "PRIRORIOClient", Path.GetRandomFileName());
        DirectoryInfo dirInfo = new DirectoryInfo(patchRoot);
        if (dirInfo.Exists)
            dirInfo.Delete(true);
        dirInfo.Create();

        string deltaRoot = patchRoot + ".delta";
        dirInfo = new DirectoryInfo(deltaRoot);
        if (dirInfo.Exists)
            dirInfo.Delete(true);
        dirInfo.Create();

        ZipUtil.Unzip(patchFile, patchRoot);
        // Once unpacked, the zip is deleted.
        File.Delete(patchFile);
        
        //patch append and patch new
        string[] fileList = File.ReadAllLines(patchRoot + "/update.manifest");
        for (int i = 0; i < fileList.Length; i++)
        {
            string fileName = fileList[i];
            if (fileName == string.Empty)
                continue;

            fileName = fileName.Replace('\\', Path.DirectorySeparatorChar);
            fileName = fileName.Replace('/', Path.DirectorySeparatorChar);
            string[] tokens = fileName.Split('|');
            string oper = tokens[0].Trim();

            // A del or new line without a '|' field throws when tokens[1] is read.
            if (oper == "del")
            {
                //获取删除文件
                string appendPath = ResolveUnder(Util.DataPath, tokens[1].Trim());
                if (appendPath == null)
                {
                    Debug.LogWarning("跳过无效路径: " + tokens[1].Trim());
                    continue;
                }
                FileInfo fInfo = new FileInfo(appendPath);
                if (fInfo.Exists)
                {
                    fInfo.Delete();
                }
            }
            else if (oper == "new")
            {
                //获取新文件名字
                string path = tokens[1].Trim();
                // The same relative path is resolved under both the data directory and the patch
                // folder; if either escapes its base the line is skipped.
                string appendPath = ResolveUnder(Util.DataPath, path);
                string sourcePath = ResolveUnder(patchRoot + "/", path);
                if (appendPath == null || sourcePath == null)
                {
                    Debug.LogWarning("跳过无效路径: " + path);
                    continue;
                }

                //判断文件夹是否存在
                DirectoryInfo dInfo = new FileInfo(appendPath).Directory;
                if (!dInfo.Exists)
                {
                    dInfo.Create();
                }

                FileInfo fInfo = new FileInfo(appendPath);
                if (fInfo.Exists)
                {
                    fInfo.Delete();
                }
		
                // The parent directory is created and any old file removed first, because
                // File.Copy is called without overwrite and would fail on an existing target.
                File.Copy(sourcePath, appendPath);
            }
            else if (oper == "mod")
            {
                string appendPath = tokens[1].Trim();
                string oldPath = ResolveUnder(Util.DataPath, appendPath);
                string deltaPath = ResolveUnder(patchRoot + "/", appendPath + ".delta");
                if (oldPath == null || deltaPath == null)
                {
                    Debug.LogWarning("跳过无效路径: " + appendPath);
                    continue;
                }
                // tokens[2] holds the expected hash of the patched file. If the current file
                // already matches it, the delta is not applied again.
                if (string.Equals(Util.md5file(oldPath), tokens[2].Trim()))
                {
                    Debug.LogWarning("跳过已更新文件");
                    continue;
                }
                // The patched output goes to a separate file because the old file is still the
                // patch source. It is then moved over the old path.
                string newPath = deltaRoot + "/" + Path.GetRandomFileName();
                Patcher.PatchDeltaFile(oldPath, deltaPath, newPath);
                File.Delete(oldPath);
                File.Move(newPath, oldPath);
            }
            else
            {
                // An unknown op ends the coroutine at once. The patch and delta folders are left
                // in place, and no completion message is sent.
                yield break;
            }

            Debug.Log("fileName=" + fileName);

            //让协程跳到下一帧再执行
            yield return new WaitForEndOfFrame();
        }

        Directory.Delete(patchRoot, true);
        Directory.Delete(deltaRoot, true);
        m_gameManager.SendMessageCommand("UpdateDownload", string.Format("开始安装补丁{0}-{1}完成！", prePatchIndex, newPatchIndex));
       
    }

    /// <summary>
    /// Upgrade is not a MonoBehaviour, so every coroutine is hosted by the GameManager.
    /// </summary>
    private Coroutine StartCoroutine(IEnumerator enumerator)
    {
        return m_gameManager.StartCoroutine(enumerator);
    }

    private static string ResolveUnder(string baseDir, string relative)
    {
        string basePath = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        // baseDir and relative are joined without a separator, so callers pass a base ending in
        // one, such as patchRoot + "/". For base "/d/", "../x" resolves to "/x", which lacks the
        // "/d/" prefix, so null is returned.
        string fullPath = Path.GetFullPath(baseDir + relative);
        return fullPath.StartsWith(basePath, StringComparison.Ordinal) ? fullPath : null;
    }

    
}
}
