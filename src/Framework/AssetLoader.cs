/*
 * Loads assets by URL: URLs with the resources prefix go to a Resources-based loader, and all
 * others go to a WWW-based loader. LoadAsync is a coroutine that keeps one loader per URL in the
 * table while it runs, so overlapping requests for the same URL share that loader. It waits for
 * the load, passes the loader to the callback, and then drops the entry. Load routes URLs the same
 * way but loads synchronously.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



namespace Framework

{

    public class AssetLoader

    {

        public delegate void OnLoaded(LoadWrapper loader);



        public AssetLoader()

        {

        }



        public IEnumerator LoadAsync(string url, OnLoaded cb)

        {

            LoadWrapper loader;



            if (!loaders.ContainsKey(url))

            {

                if (url.StartsWith(LoadRes.RES_PREFIX))

                    loader = new LoadRes(url);

                else

                    loader = new LoadWWW(url);



                loaders[url] = loader;

            }

            else

                loader = loaders[url];



            yield return loader.Load();



            if (cb != null)

                cb(loader);



            // The entry is removed only after the callback, so a later request for the same URL
            // starts a fresh load.
            if (loaders.ContainsKey(url))

                loaders.Remove(url);

        }



        public object Load(string url)

        {

            if (url.StartsWith(LoadRes.RES_PREFIX))

                return LoadRes.LoadSync(url);

            else

                return LoadWWW.LoadSync(url);

        }



        private Dictionary<string, LoadWrapper> loaders = new Dictionary<string, LoadWrapper>();

    }

}
