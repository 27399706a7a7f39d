using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace Framework
{
    public static class FileUtility
    {
        const string STREAMING_PREFIX = "s://";

        /// <summary>
        /// The persistent data directory, ending with a '/'.
        /// </summary>
        public static string persistentPath = string.Empty;

        public static void Init()
        {
            persistentPath = Application.persistentDataPath + "/";
            Directory.CreateDirectory(persistentPath);
        }

        public static string PathCombine(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public static IEnumerator FileAllBytes(string path, Action<byte[]> cb)
        {
            cb(File.ReadAllBytes(path));
            yield break;
        }

        /// <summary>
        /// A resources key is one url; elsewhere the key's folder is an asset bundle and the rest
        /// the asset in it: { bundle url, asset name }.
        /// </summary>
        public static string[] AssetPathToUrl(string key, string dir)
        {
            if (dir.StartsWith(LoadRes.RES_PREFIX))
                return new string[] { dir + key };
            int i = key.LastIndexOf('/');
            return new string[] { dir + (i < 0 ? key : key.Substring(0, i)) + Common.ASSETBUNDLE_EXT, key.Substring(i + 1) };
        }

        /// <summary>
        /// "s://" becomes the streaming assets, a plain path a file url; "res://" and other urls
        /// are kept.
        /// </summary>
        public static string FormatUrl(string url)
        {
            if (url.StartsWith(STREAMING_PREFIX))
                return "file://" + Application.streamingAssetsPath + "/" + url.Substring(STREAMING_PREFIX.Length);
            if (url.Contains("://"))
                return url;
            return "file://" + url;
        }
    }
}
