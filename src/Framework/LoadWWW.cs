/*
 * Adapts a Unity WWW request to LoadWrapper, so callers can poll Progress and IsDone or yield
 * Load() in a coroutine. Afterwards they read the fetched bytes, text or asset bundle. The request
 * starts in the constructor, while LoadSync spins until it finishes.
 */
using UnityEngine;
using System.Collections;

namespace Framework
{
    public class LoadWWW : LoadWrapper
    {
        WWW opr;

        public override float Progress { get { return opr.progress; } }
        public override bool IsDone    { get { return opr.isDone; } }
        public override object Operation { get { return opr; } }

        public byte[] LoadedBytes { get { return opr.bytes; } }
        public string LoadedText { get { return opr.text; } }
        public AssetBundle LoadedAssetBundle { get { return opr.assetBundle; } }

        public LoadWWW(string url, WWWForm form = null)
        {
            // The URL is normalized by FileUtility first, and a form makes the request a POST.
            url = FileUtility.FormatUrl(url);
            if(form == null)
                opr = new WWW(url);
            else
                opr = new WWW(url, form);
        }

        public LoadWWW(WWW www)
        {
            this.opr = www;
        }

        public static WWW LoadSync(string url, WWWForm form = null)
        {
            LoadWWW wrapperWWW = new LoadWWW(url, form);
            WWW www = wrapperWWW.opr;
            // block
            while (!www.isDone) { }
            if(!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning("LoadSync error:" + www.error);
            }
            return www;
        }

        public override IEnumerator Load()
        {
            yield return opr;
            // Errors are only logged, not thrown, and the WWW stays readable through Operation.
            if(!string.IsNullOrEmpty(opr.error))
            {
                Debug.LogWarning("LoadWWW.Load error:" + opr.error);
            }
        }
    }
}
