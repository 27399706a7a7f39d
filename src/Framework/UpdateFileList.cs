/*
 * An update manifest: a string-keyed dictionary of UpdateFileInfo entries (relaPath, md5, size)
 * plus the manifest's file name.
 */
using System.Collections.Generic;

namespace Framework
{
	[System.Serializable]
	public class UpdateFileInfo
	{
		public string relaPath;
		public string md5;
		public long size;
	}

	public class UpdateFileList : SerializeJson
	{
		public const string UPDATE_FILE_NAME = "files.txt";

		public Dictionary<string, UpdateFileInfo> dict = new Dictionary<string, UpdateFileInfo>();
	}
}
