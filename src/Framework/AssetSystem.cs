using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// Loads by url through AssetLoader: "res://" from Resources, anything else through WWW
    /// ("s://" is the streaming assets). A url pack of two is an asset bundle and an asset in it.
    /// </summary>
    public class AssetSystem : SystemBase
    {
        private AssetLoader loader = new AssetLoader();
        private Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();
        private Object loadedObject;

        /// <summary>
        /// The object of the last load to finish.
        /// </summary>
        public Object LoadedObject
        {
            get { return loadedObject; }
        }

        public object Load(string url)
        {
            return loader.Load(url);
        }

        public object Load(string[] urlpack)
        {
            if (urlpack.Length == 1)
                return Load(urlpack[0]);
            string url = urlpack[0];
            if (!bundles.ContainsKey(url))
                bundles[url] = ((WWW)Load(url)).assetBundle;
            return bundles[url].LoadAsset(urlpack[1]);
        }

        public IEnumerator LoadAsync(string url)
        {
            yield return loader.LoadAsync(url, OnLoaded);
        }

        public IEnumerator LoadAsync(string url, string name)
        {
            // A bundle is loaded once; requests made while it loads share its loader.
            if (!bundles.ContainsKey(url))
            {
                yield return loader.LoadAsync(url, delegate (LoadWrapper l)
                {
                    if (!bundles.ContainsKey(url))
                        bundles[url] = ((LoadWWW)l).LoadedAssetBundle;
                });
            }
            loadedObject = bundles[url].LoadAsset(name);
        }

        void OnLoaded(LoadWrapper l)
        {
            if (l is LoadRes)
                loadedObject = ((LoadRes)l).LoadedObject;
            else
                loadedObject = ((LoadWWW)l).LoadedAssetBundle;
        }
    }
}
