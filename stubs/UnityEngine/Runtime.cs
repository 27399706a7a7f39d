// Stand-in for UnityEngine's runtime services (Unity engine): Time, Debug, Application, PlayerPrefs (kept
// in a file under persistentDataPath), Input (keys from the typed `key` command), SystemLanguage with
// Unity's numbers, JsonUtility (public and [SerializeField] fields) and the attributes the scripts carry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

    }

    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception e) { Write(LogType.Exception, e); }

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Engine.Println("[" + type + "] " + text);
            // The stack-trace argument is empty, or for LogException the message text itself,
            // where Unity passes the call stack.
            Application.RaiseLog(text, type == LogType.Exception ? text : "", type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string c, string s, LogType t) { logMessageReceived?.Invoke(c, s, t); }

        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "save");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static string streamingAssetsPath { get { return Path.Combine(Resources.Root, "StreamingAssets"); } }
        /// <summary>
        /// A fixed English, whatever the machine's language; Unity reports the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        /// <summary>
        /// Always true; Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// A fixed identifier, not one read from the player settings as in Unity.
        /// </summary>
        public static string bundleIdentifier { get { return "com.example.game"; } }
        /// <summary>
        /// Only prints the address; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Engine.Println("open url: " + url); }
        public static void Quit() { Engine.RequestQuit(); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, JsonElement>();
                    if (File.Exists(FilePath))
                        values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath));
                }
                return values;
            }
        }

        static void Put(string key, object v)
        {
            Values[key] = JsonSerializer.SerializeToElement(v);
            // Each set writes the whole file at once; Unity holds changes in memory until Save or
            // a normal quit.
            Save();
        }

        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
        public static void SetInt(string key, int v) { Put(key, v); }
        public static void SetString(string key, string v) { Put(key, v); }
        public static int GetInt(string key, int d = 0)
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : d;
        }
        public static string GetString(string key, string d = "")
        {
            return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : d;
        }
    }

    public enum KeyCode { Escape = 27, Space = 32, Alpha1 = 49, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6 }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static void Press(KeyCode k) { down.Add(k); }
        internal static void EndFrame() { down.Clear(); }

        public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
    }

    public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40 }

    public static class JsonUtility
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static IEnumerable<FieldInfo> Serialized(Type t)
        {
            return t.GetFields(Fields).Where(f => !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null));
        }

        static bool Plain(Type t) { return t.IsSerializable && !t.IsGenericType && !typeof(IDictionary).IsAssignableFrom(t); }

        /// <summary>
        /// prettyPrint is ignored, so output is always on one line; Unity indents it when the flag
        /// is true.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj);
            return sb.ToString();
        }

        static void WriteObject(StringBuilder sb, object obj)
        {
            sb.Append('{');
            bool first = true;
            foreach (FieldInfo f in Serialized(obj.GetType()))
            {
                Type ft = f.FieldType;
                if (!(ft.IsPrimitive || ft.IsEnum || ft == typeof(string) || ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) || Plain(ft))) continue;
                if (!first) sb.Append(',');
                first = false;
                sb.Append(JsonSerializer.Serialize(f.Name)).Append(':');
                WriteValue(sb, f.GetValue(obj));
            }
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object v)
        {
            switch (v)
            {
                case null: sb.Append("null"); break;
                case string s: sb.Append(JsonSerializer.Serialize(s)); break;
                case bool b: sb.Append(b ? "true" : "false"); break;
                case Enum e: sb.Append(System.Convert.ToInt64(e)); break;
                case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
                case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); break;
                case IConvertible c when v.GetType().IsPrimitive: sb.Append(c.ToString(CultureInfo.InvariantCulture)); break;
                case IEnumerable list:
                    sb.Append('[');
                    bool first = true;
                    foreach (object x in list) { if (!first) sb.Append(','); first = false; WriteValue(sb, x); }
                    sb.Append(']');
                    break;
                default: WriteObject(sb, v); break;
            }
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            object obj = Activator.CreateInstance(type);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object obj)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
                Fill(doc.RootElement, obj);
        }

        static void Fill(JsonElement e, object obj)
        {
            foreach (FieldInfo f in Serialized(obj.GetType()))
                if (e.TryGetProperty(f.Name, out JsonElement v)) f.SetValue(obj, Read(v, f.FieldType));
        }

        static object Read(JsonElement v, Type t)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (v.ValueKind == JsonValueKind.String && (t.IsPrimitive || t.IsEnum))
            {
                // A quoted value is read as a number where it is one; anything else is the default.
                double d;
                if (t == typeof(bool) || !double.TryParse(v.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return Activator.CreateInstance(t);
                return t.IsEnum ? Enum.ToObject(t, (long)d) : System.Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
            }
            if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsPrimitive) return System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            if (t.IsArray)
            {
                var items = v.EnumerateArray().Select(x => Read(x, t.GetElementType())).ToArray();
                Array a = Array.CreateInstance(t.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(items[i], i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement x in v.EnumerateArray()) list.Add(Read(x, t.GetGenericArguments()[0]));
                return list;
            }
            object o = Activator.CreateInstance(t);
            Fill(v, o);
            return o;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    /// <summary>
    /// These attributes drop their arguments and only mark the member; in Unity, Header, Tooltip,
    /// ContextMenu and AddComponentMenu feed the editor's inspector and menus.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Method)] public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName, int order = 0) { } }
    /// <summary>
    /// The required type is not kept, so nothing adds it; Unity adds the named component when the
    /// class is added to a GameObject.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
