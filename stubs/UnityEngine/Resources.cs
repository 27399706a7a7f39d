// Stand-in for UnityEngine.Resources, TextAsset and UnityEngine.SceneManagement (Unity engine): assets are
// the files under the program's Resources/ folder (*.prefab JSON, *.json/*.txt/*.bytes text); art and
// sound that is not there is a blank placeholder named after its path; a scene is Scenes/<name>.prefab.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = Load<GameObject>(path);
                return go ? go.GetComponent(type) : null;
            }
            string key = path.ToLowerInvariant();
            if (cache.TryGetValue(key, out Object hit) && hit && type.IsInstanceOfType(hit)) return hit;
            if (cache.TryGetValue(type.Name + ":" + key, out hit) && hit) return hit;
            string file = Find(path);
            Object o = null;
            if ((type == typeof(Object) || type == typeof(GameObject)) && File.Exists(file + ".prefab"))
                o = Prefabs.Load(File.ReadAllText(file + ".prefab"), path);
            else if (type == typeof(Object) || type == typeof(TextAsset))
            {
                foreach (string ext in new[] { ".json", ".txt", ".bytes", "" })
                    if (File.Exists(file + ext) && !Directory.Exists(file + ext)) { o = new TextAsset(File.ReadAllBytes(file + ext)); break; }
            }
            if (o == null && type == typeof(Object))
            {
                // Art and sound files are blank placeholders of the type their extension names.
                if (new[] { ".wav", ".ogg", ".mp3" }.Any(e => File.Exists(file + e))) type = typeof(AudioClip);
                else if (new[] { ".png", ".jpg" }.Any(e => File.Exists(file + e))) type = typeof(Sprite);
            }
            // Where no file answers, any type but GameObject, Object and TextAsset that has a
            // parameterless constructor comes back as a new blank instance and is cached; Unity
            // returns null for a missing resource.
            if (o == null && type != typeof(GameObject) && type != typeof(Object) && type != typeof(TextAsset) && type.GetConstructor(Type.EmptyTypes) != null)
                o = (Object)Activator.CreateInstance(type);
            if (o == null) return null;
            o.name = Path.GetFileName(path);
            cache[o is GameObject || o is TextAsset ? key : type.Name + ":" + key] = o;
            return o;
        }

        // Like Unity, resource paths are not case-sensitive.
        static string Find(string path)
        {
            string dir = Root;
            string[] parts = path.Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i];
                string hit = !Directory.Exists(dir) ? null : Directory.EnumerateFileSystemEntries(dir)
                    .Select(e => i < parts.Length - 1 ? Path.GetFileName(e) : Path.GetFileNameWithoutExtension(e))
                    .Where(n => string.Equals(n, part, StringComparison.OrdinalIgnoreCase)).OrderBy(n => n == part ? 0 : 1).FirstOrDefault();
                dir = Path.Combine(dir, hit ?? part);
            }
            return dir;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        /// <summary>
        /// The asset is loaded at once, before the request is returned, and isDone turns true only
        /// once a later frame has begun; Unity loads in the background.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            return new ResourceRequest { asset = Load(path, type), frame = Time.frameCount };
        }

    }

    public class ResourceRequest : AsyncOperation
    {
        internal int frame;
        public Object asset { get; internal set; }
        public override bool isDone { get { return Time.frameCount > frame; } }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] data) { this.data = data; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
        public override string ToString() { return text; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static string active = "";

        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Engine.pendingScene = sceneName;
            Engine.pendingSceneOp = op;
            return op;
        }

        public static Scene GetActiveScene() { return new Scene { name = active }; }
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }
}
