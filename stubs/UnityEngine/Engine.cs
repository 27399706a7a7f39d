// Stand-in for the Unity player loop (Unity engine): life cycle calls by reflection, the frame loop with a
// fixed time step, coroutines, Invoke, deferred Destroy, scene loads, and the typed commands that play the
// part of the screen and the input device.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        static readonly List<Object> destroyQueue = new List<Object>();
        internal static bool loadingAsset;
        internal static string pendingScene;
        internal static AsyncOperation pendingSceneOp;
        static bool quit;

        /// <summary>Raised once a frame after the Update calls (tweens, audio, virtual input).</summary>
        public static event Action Updating;
        public static IEnumerable<GameObject> Roots { get { return roots.ToArray(); } }
        public static TextWriter Output = Console.Out;

        public static void Println(string line)
        {
            lock (typeof(Engine)) { Output.WriteLine(line); Output.Flush(); }
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            return roots.ToArray().SelectMany(r => r.Walk(true));
        }

        #region life cycle
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (!methodCache.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
                methodCache[key] = m;
            }
            return m;
        }

        internal static object Call(Component c, string name)
        {
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(c, null); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
            return null;
        }

        public static void LogException(Exception e)
        {
            Debug.LogException(e);
        }

        internal static void Wake(Component c)
        {
            if (c.destroyed || c is Transform) return;
            // Awake runs here whatever the object's activeInHierarchy is; Unity calls Awake only
            // once the object is active.
            if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
            if (!c.enabledCalled && (!(c is Behaviour b) || b.enabled) && c.gameObject.activeInHierarchy)
            {
                c.enabledCalled = true;
                Call(c, "OnEnable");
            }
        }

        static void Sleep(Component c)
        {
            if (c.enabledCalled)
            {
                c.enabledCalled = false;
                Call(c, "OnDisable");
            }
            StopCoroutines(c as MonoBehaviour, null);
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (go.asset) return;
            foreach (GameObject g in go.Walk(!active).ToArray())
            {
                if (!active && g != go && !g.activeSelf) continue;
                foreach (Component c in g.components.ToArray())
                {
                    if (active) Wake(c);
                    else Sleep(c);
                }
            }
        }

        internal static void EnableChanged(Behaviour b, bool enabled)
        {
            if (enabled) Wake(b);
            else if (b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
        }

        internal static void Destroy(Object obj, bool now)
        {
            if (!obj) return;
            if (now) DestroyNow(obj);
            else if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (GameObject g in go.Walk(true).Reverse().ToArray())
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (!go.asset) { Sleep(c); if (c.awoken) Call(c, "OnDestroy"); }
                        c.destroyed = true;
                    }
                    g.destroyed = true;
                }
                Transform t = go.transform;
                if (t.m_Parent != null) t.m_Parent.children.Remove(t);
                roots.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                Sleep(c);
                if (c.awoken) Call(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
            invokes.RemoveAll(i => i.owner.destroyed);
        }
        #endregion

        #region coroutines and invokes
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            co.Run();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner == null) return;
            foreach (Coroutine co in coroutines)
                if (co.owner == owner && (routine == null || co.stack.Contains(routine))) co.done = true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new InvokeCall { owner = owner, method = method, time = Time.time + time, repeat = repeat });
        }

        internal class InvokeCall
        {
            public MonoBehaviour owner;
            public string method;
            public float time, repeat;
        }
        #endregion

        #region frame loop
        static List<Component> Live()
        {
            var list = new List<Component>();
            foreach (GameObject r in roots.ToArray())
                foreach (GameObject g in r.Walk(false))
                    foreach (Component c in g.components)
                        if (c.awoken && !c.destroyed && !(c is Transform) && (!(c is Behaviour b) || b.enabled)) list.Add(c);
            return list;
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Frame()
        {
            Time.Advance(FrameTime);
            foreach (Component c in Live())
            {
                if (c.started || c.destroyed || !c.gameObject.activeInHierarchy) continue;
                c.started = true;
                object r = Call(c, "Start");
                if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            // FixedUpdate runs exactly once a frame here and not at all at time scale 0; Unity
            // runs it once for each whole fixed step of elapsed time, which may be none or several
            // in one frame.
            if (Time.timeScale > 0)
                foreach (Component c in Live()) if (c.started) Call(c, "FixedUpdate");
            foreach (Component c in Live()) if (c.started && !c.destroyed) Call(c, "Update");
            RunInvokes();
            StepCoroutines(false);
            foreach (Component c in Live()) if (c.started && !c.destroyed) Call(c, "LateUpdate");
            try { Updating?.Invoke(); }
            catch (Exception e) { LogException(e); }
            StepCoroutines(true);
            while (destroyQueue.Count > 0)
            {
                Object[] q = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in q) DestroyNow(o);
            }
            if (pendingScene != null)
            {
                try { LoadPendingScene(); }
                catch (Exception e) { LogException(e); }
            }
            Input.EndFrame();
        }

        static void RunInvokes()
        {
            foreach (InvokeCall i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || Time.time < i.time) continue;
                if (i.repeat >= 0) i.time += Mathf.Max(i.repeat, FrameTime);
                else invokes.Remove(i);
                MethodInfo m = FindMethod(i.owner.GetType(), i.method);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called."); continue; }
                try { m.Invoke(i.owner, null); }
                catch (TargetInvocationException e) { LogException(e.InnerException); }
            }
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done) co.Step(endOfFrame);
            coroutines.RemoveAll(c => c.done);
        }

        /// <summary>Runs frames for that much time, paced to the clock as a player's frames are (counted
        /// unscaled, so a paused game still waits).</summary>
        public static void RunFor(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
            var clock = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; i < frames && !quit; i++)
            {
                Frame();
                int ahead = (int)((i + 1) * FrameTime * 1000 - clock.ElapsedMilliseconds);
                if (ahead > 0) System.Threading.Thread.Sleep(ahead);
            }
        }

        internal static void RequestQuit() { quit = true; }

        static void LoadPendingScene()
        {
            string name = pendingScene;
            AsyncOperation op = pendingSceneOp;
            pendingScene = null;
            pendingSceneOp = null;
            foreach (GameObject r in roots.ToArray())
                if (!r.keep) DestroyNow(r);
            // Scenes are read as prefabs from Resources/Scenes; Unity loads scenes from the
            // build's scene list, not from Resources.
            GameObject prefab = Resources.Load<GameObject>("Scenes/" + name);
            if (prefab == null) Debug.LogError("Scene '" + name + "' couldn't be loaded.");
            else
            {
                // The scene's objects wake as root objects, not under the prefab's holder.
                loadingAsset = true;
                GameObject holder = (GameObject)Prefabs.Instantiate(prefab, null);
                loadingAsset = false;
                Transform[] tops = holder.transform.children.ToArray();
                foreach (GameObject g in holder.Walk(true)) g.asset = false;
                foreach (Transform t in tops)
                {
                    t.m_Parent = null;
                    roots.Add(t.gameObject);
                }
                foreach (Transform t in tops)
                    if (t.gameObject.activeInHierarchy) ActiveChanged(t.gameObject, true);
                SceneManagement.SceneManager.active = name;
            }
            if (op != null) op.done = true;
        }
        #endregion

        #region typed commands
        /// <summary>Reads typed commands until quit or the end of input, running a frame after each.</summary>
        public static void RunCommands(TextReader input)
        {
            Frame();
            string line;
            while (!quit && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Command(line);
            }
        }

        public static void Command(string line)
        {
            int sp = line.IndexOf(' ');
            string verb = sp < 0 ? line : line.Substring(0, sp);
            string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            switch (verb)
            {
                case "quit": quit = true; return;
                case "wait":
                    float s;
                    if (float.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out s)) RunFor(s);
                    else Println("wait takes seconds");
                    return;
                case "key":
                    KeyCode k;
                    if (Enum.TryParse(rest, true, out k)) Input.Press(k);
                    else Println("no such key: " + rest);
                    break;
                default:
                    try
                    {
                        if (!UI.UICommands.Run(verb, rest)) { Println("unknown command: " + verb); return; }
                    }
                    catch (Exception e) { LogException(e); }
                    break;
            }
            Frame();
        }
        #endregion
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal bool done;

        bool Ready(bool endOfFrame)
        {
            switch (wait)
            {
                case null: return !endOfFrame && Time.frameCount > waitFrame;
                case WaitForEndOfFrame _: return endOfFrame;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                case Coroutine c: return !endOfFrame && c.done;
                default: return !endOfFrame && Time.frameCount > waitFrame;
            }
        }

        internal void Step(bool endOfFrame)
        {
            if (done) return;
            if (owner != null && (owner.destroyed || !owner.gameObject.activeInHierarchy)) { done = true; return; }
            if (Ready(endOfFrame)) Run();
        }

        internal void Run()
        {
            while (!done && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Engine.LogException(e); done = true; return; }
                if (!more) { stack.Pop(); continue; }
                object cur = top.Current;
                if (cur is IEnumerator nested) { stack.Push(nested); continue; }
                wait = cur;
                waitFrame = Time.frameCount;
                return;
            }
            done = true;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public virtual bool isDone { get { return done; } }
        /// <summary>
        /// Progress stays at 0 until the operation is done and then jumps to 1; Unity's progress
        /// rises in steps while loading.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }
}
