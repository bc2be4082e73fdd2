/*
 * Caches downloaded ad files in a subfolder of the persistent data path and keys each file by its
 * md5. Initialize sets the folder path and deletes all files in it, so the in-memory map and the
 * disk start out in step. Writes, lookups and deletes all go through that map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Quarafen.Internal
{
	public class FileManager
	{
		private const string QUARAFEN_SUBDIRECTORY = "Quarafen";

		public FileManager() { }

		/// <summary>
		/// FileMode.Create overwrites any file at the path. Writing an md5 that is already mapped
		/// makes Add throw, and the catch then returns null, although the bytes are already on
		/// disk.
		/// </summary>
		public static string WriteAdToFile(string md5, string extension, byte[] bytes, Action errorCallback)
		{
			try
			{
				string filePath = GetFilePath(md5, extension);
				QuarafenLogger.LogDebug("Writing ad to file at: " + filePath);

				using (FileStream fStream = new FileStream(filePath, FileMode.Create))
				{
					fStream.Write(bytes, 0, bytes.Length);
				}

				FileInfo newFile = new FileInfo(filePath);
				md5ToFiles.Add(md5, newFile);

				return newFile.FullName;
			}
			catch (Exception exception)
			{
				QuarafenLogger.LogError("Error writing ad to file: " + exception.Message);
				errorCallback();
				return null;
			}
		}

		public static void Initialize()
		{
			_persistentDataDirectoryPath = Application.persistentDataPath + "/" + QUARAFEN_SUBDIRECTORY;
			// CreateDirectory does nothing if the folder exists, so the cleanup below works on
			// first run and on later runs.
			DirectoryInfo di = Directory.CreateDirectory(_persistentDataDirectoryPath);
			FileInfo[] files = di.GetFiles();

			foreach(FileInfo fi in files)
			{
				QuarafenLogger.LogDebug("Deleting cached file: " + fi.FullName);
				fi.Delete();
			}
		}

		public static void DeleteAdFromDisk(string md5)
		{
			// Throws if the md5 was never written in this session.
			string fileLocation = md5ToFiles[md5].FullName;
			QuarafenLogger.LogDebug("Deleting file: " + fileLocation);

			File.Delete(fileLocation);
            md5ToFiles.Remove(md5);
		}

		public static string GetFileLocation(string md5)
		{
			if(md5ToFiles.ContainsKey(md5))
			{
				return md5ToFiles[md5].FullName;
			}
			return null;
		}

		private static string GetFilePath(string adId, string extension)
		{
            // Dashes in the ID become underscores; for example "ab-12" with ".mp4" becomes
            // "<dir>/ab_12.mp4".
            return string.Format("{0}/{1}{2}", _persistentDataDirectoryPath, adId.Replace('-', '_'), extension);
		}

		private static string _persistentDataDirectoryPath = null;

		private static Dictionary<string, FileInfo> md5ToFiles = new Dictionary<string, FileInfo>();
	}
}
