/*
 * Extracts a StreamingAssets.zip found in the app's persistent data directory into the data
 * directory, reporting progress as it goes. The Android and editor routes both read the archive as
 * a file. Other platforms call ZipUtil.Unzip directly. UnzipWithPath reads entries one by one with
 * ZipInputStream and writes each through UnzipFile. Entries whose names end in '/' become
 * directories, and paths that resolve outside the target are skipped with a warning. Progress goes
 * to the GameManager as an "UpdateExtract" string rounded to one decimal, followed by a final
 * "100".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;
using UnityEngine;

namespace LuaFramework
{
	/// <summary>
	/// 资源解压器
	/// 负责把持久化目录下的资源包解压到可读可写目录
	/// </summary>
	public class ResourceUnzipperAlpha
	{

		static bool gameOver = false;

		private int totalCount;
		private int doneCount;
		private GameManager m_manager;
		private static int downloadFlag;
		private int indicatorStep = 1;
		private string testString = string.Empty;

		public ResourceUnzipperAlpha (GameManager manager)
		{
			m_manager = manager;
		}

		public IEnumerator UnZip ()
		{
			string dataPath = Util.DataPath;
			// Unlike ResourceUnzipper, the archive is taken from persistentDataPath rather than
			// the app content path.
			string resPath = Application.persistentDataPath + "/";

			if (Application.platform == RuntimePlatform.Android) {
				//解压包
				yield return m_manager.StartCoroutine (UnzipWithPath (resPath + "StreamingAssets.zip", dataPath, null));
			}
			else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
                yield return m_manager.StartCoroutine(UnzipWithPath(resPath + "StreamingAssets.zip", dataPath, null));
				File.Delete(dataPath + "StreamingAssets.zip");
			} 
			else {
				// This branch runs ZipUtil synchronously, so the coroutine ends without yielding.
				ZipUtil.Unzip(resPath + "StreamingAssets.zip", Util.DataPath);
			}
		}

		/// <summary>
		/// 解压
		/// </summary>
		/// <returns>The with path.</returns>
		/// <param name="path">Path.</param>
		/// <param name="dstPath">Dst path.</param>
		/// <param name="ZipByte">Zip byte.</param>
		public IEnumerator  UnzipWithPath (string path, string dstPath, byte[] ZipByte)
		{

			float count = 0;

			//...分辨平台
			//...Android平台 手动输入计数计算的数量
			if (Application.platform == RuntimePlatform.Android) {
				// On Android the percentage denominator is this fixed count and is not read from
				// the archive. The clamp further down holds the figure at 100 if more entries
				// arrive.
				count = 856;
			} 
			//...其他平台 动态计算计算的数量
			else {
				ZipFile z = new ZipFile (path);
				count = z.Count;
				z.Dispose ();
			}

			// The target is dstPath without its last '/' segment. A dstPath with no '/' makes
			// Substring receive -1 and throw.
			string dirPath = dstPath.Substring (0, dstPath.LastIndexOf ('/'));
			Debug.Log ("Extract path = " + dirPath);
			ZipEntry zip = null;

			ZipInputStream zipInStream = null;

			//...打开zip流
			if (ZipByte == null)
				zipInStream = new ZipInputStream (File.OpenRead (path));
			else {
				MemoryStream stream = new MemoryStream (ZipByte);
				zipInStream = new ZipInputStream (stream);
			}

			doneCount = 0;

			while ((zip = zipInStream.GetNextEntry ()) != null) {

				UnzipFile (zip, zipInStream, dirPath);
				doneCount++;

				// doneCount * 100 is integer math, and dividing by the float count gives a
				// fraction. For example, 3 of 856 gives 300 / 856 ≈ 0.35.
				double per = doneCount * 100 / count;
				if (per >= 100) { 
					Debug.Log ("Extract per overload : " + per);
					per = 100;
				}

				// While the figure is under 1 percent, an extra frame is waited on top of the
				// per-entry wait below, so early progress is drawn more slowly.
				if (per < 1) {
					yield return new WaitForEndOfFrame ();
				}
				// Rounding to one decimal turns 0.35 into "0.4" before it is sent.
				string perStr = string.Empty + Math.Round(per,1);
				m_manager.SendMessageCommand ("UpdateExtract", perStr);
				yield return new WaitForEndOfFrame ();
			}

			// "100" is always sent after the loop, even when the fixed Android count ran ahead of
			// the real entry count.
			m_manager.SendMessageCommand("UpdateExtract", "100");


			try {
				zipInStream.Close ();
			} catch (Exception ex) {
				throw ex;
			}
		}

		private static void UnzipFile (ZipEntry zip, ZipInputStream zipInStream, string dirPath)
		{
			try {
				//判断是文件还是文件夹   
				if (!string.IsNullOrEmpty (zip.FileName)) {
					//文件保存路径  
					String fileDir = dirPath  ;
					// Joining with '/' keeps a directory entry's trailing '/' so IsDirectory can
					// spot it.
					string filePath = fileDir + "/" + zip.FileName;

					if (!IsInsideDirectory (fileDir, filePath)) {
						Debug.LogWarning ("Skip entry outside extract path: " + zip.FileName);
					} else if (IsDirectory (filePath)) {
						if (!Directory.Exists (filePath))
							Directory.CreateDirectory (filePath);
					} else {
						FileStream streamWriter = null;

						// Any existing file is deleted first so the new content is not mixed with
						// the old.
						if (File.Exists (filePath))
							File.Delete (filePath);

						streamWriter = File.Create (filePath);

						int size = 2048;
						byte[] data = new byte[size];
						while (true) {
							// Read returns 0 at the end of the current entry, which stops the
							// 2048-byte chunk loop.
							size = zipInStream.Read (data, 0, data.Length);
							if (size > 0)
								streamWriter.Write (data, 0, size);
							else
								break;
						}

						streamWriter.Close ();
					}
				}

			} catch (Exception) {
				throw;
			}
		}

		private static bool IsInsideDirectory (string dirPath, string filePath)
		{
			// Both paths are made absolute, and the base gets a single trailing separator so that
			// a sibling such as "/a/data2" does not match "/a/data". The ordinal prefix test then
			// rejects entries like "../x".
			string basePath = Path.GetFullPath (dirPath).TrimEnd (Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return Path.GetFullPath (filePath).StartsWith (basePath, StringComparison.Ordinal);
		}

		/// <summary>
		/// The caller's path is never empty, because it always contains the base plus "/".
		/// </summary>
		private static bool IsDirectory (String path)
		{
			//取得路径的最后一个字符
			if (path [path.Length - 1] == '/')
				return true;
			else
				return false;
		}
	}
}
