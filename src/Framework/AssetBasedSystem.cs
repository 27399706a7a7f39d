using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// A system whose assets of type T are loaded through App.Asset by path and kept by path.
    /// </summary>
    public class AssetBasedSystem<T> : SystemBase where T : Object
    {
        public string prefabDir = "res://";
        public string[] preloadPrefabs = new string[0];

        /// <summary>
        /// The object of the last LoadPrefabAsync to finish.
        /// </summary>
        protected Object asyncObject;
        protected Dictionary<string, T> prefabs = new Dictionary<string, T>();

        public T GetPrefab(string path)
        {
            T prefab;
            if (!prefabs.TryGetValue(path, out prefab))
            {
                prefab = App.Asset.Load(FileUtility.AssetPathToUrl(path, prefabDir)) as T;
                prefabs[path] = prefab;
            }
            return prefab;
        }

        public IEnumerator LoadPrefabAsync(string path)
        {
            string[] urlpack = FileUtility.AssetPathToUrl(path, prefabDir);
            if (urlpack.Length == 1)
                yield return App.Asset.LoadAsync(urlpack[0]);
            else
                yield return App.Asset.LoadAsync(urlpack[0], urlpack[1]);
            asyncObject = App.Asset.LoadedObject;
        }

        public IEnumerator PreloadPrefabs()
        {
            foreach (string path in preloadPrefabs)
            {
                yield return LoadPrefabAsync(path);
                prefabs[path] = asyncObject as T;
            }
        }
    }
}
