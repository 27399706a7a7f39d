// Stand-in for UnityEngine.AssetBundle (Unity engine): a placeholder bundle file is a text file naming its
// assets, one a line; each asset is a blank placeholder named after its name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly string[] names;
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        AssetBundle(string[] names)
        {
            this.names = names;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            return File.Exists(path) ? LoadFromMemory(File.ReadAllBytes(path)) : null;
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            string[] names = Encoding.UTF8.GetString(binary).Split('\n').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
            return new AssetBundle(names);
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(GameObject));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        /// <summary>A name the bundle does not hold gives null.</summary>
        Object LoadAsset(string name, Type type)
        {
            if (!names.Contains(name))
                return null;
            if (type == typeof(Object))
                type = typeof(GameObject);
            string key = type.Name + ":" + name;
            Object o;
            if (!assets.TryGetValue(key, out o))
            {
                bool was = Engine.loadingAsset;
                Engine.loadingAsset = true;
                try { o = type == typeof(GameObject) ? new GameObject(name) : (Object)Activator.CreateInstance(type); }
                finally { Engine.loadingAsset = was; }
                o.name = name;
                assets[key] = o;
            }
            return o;
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return new AssetBundleRequest { asset = LoadAsset(name), frame = Time.frameCount };
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                assets.Clear();
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal int frame;
        public Object asset { get; internal set; }
        public override bool isDone { get { return Time.frameCount > frame; } }
    }
}
