// Stand-in for UnityEngine.AssetBundle (Unity engine): a placeholder bundle file is a text file naming its
// assets, one a line; each asset is a blank placeholder GameObject named after its name.
using System.Collections.Generic;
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

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            return new AssetBundle(Encoding.UTF8.GetString(binary).Split('\n').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray());
        }

        /// <summary>A name the bundle does not hold gives null.</summary>
        public Object LoadAsset(string name)
        {
            if (!names.Contains(name))
                return null;
            Object o;
            if (!assets.TryGetValue(name, out o))
            {
                // Made as an asset, outside the scene, like the prefabs Resources loads.
                bool was = Engine.loadingAsset;
                Engine.loadingAsset = true;
                try { o = new GameObject(name); }
                finally { Engine.loadingAsset = was; }
                assets[name] = o;
            }
            return o;
        }
    }
}
