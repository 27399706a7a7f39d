// Stand-in for UnityEngine.WWW and WWWForm (Unity engine): file:// and http:// loads done for real in the background;
// a load is waited for when first checked, so the frame clock and the loads keep step.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, whose isDone returns at once, reading isDone, progress or keepWaiting blocks
    /// the calling thread until Fetch ends, so progress is always 1 and keepWaiting false; after an
    /// error status, bytes still hold the response body.
    /// </summary>
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient http = new HttpClient();
        readonly string url;
        readonly Task task;
        byte[] data;
        string err;
        AssetBundle bundle;

        public WWW(string url) : this(url, null) { }

        /// <summary>With a form the request is a POST of its fields, else a GET.</summary>
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Task.Run(() => Fetch(form));
        }

        async Task Fetch(WWWForm form)
        {
            try
            {
                if (url.StartsWith("file://"))
                    data = File.ReadAllBytes(url.Substring(7));
                else if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    using (HttpResponseMessage res = form == null ? await http.GetAsync(url)
                        : await http.PostAsync(url, new FormUrlEncodedContent(form.fields)))
                    {
                        data = await res.Content.ReadAsByteArrayAsync();
                        if (!res.IsSuccessStatusCode)
                            err = (int)res.StatusCode + " " + res.ReasonPhrase;
                    }
                }
                else
                    err = "unsupported URL: " + url;
            }
            catch (Exception e)
            {
                err = e.Message;
            }
        }

        public bool isDone { get { task.Wait(); return true; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return err; } }
        public byte[] bytes { get { return data; } }

        public string text
        {
            get
            {
                if (data == null)
                    return "";
                using (var r = new StreamReader(new MemoryStream(data)))
                    return r.ReadToEnd();
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && data != null)
                    bundle = AssetBundle.LoadFromMemory(data);
                return bundle;
            }
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }
}
