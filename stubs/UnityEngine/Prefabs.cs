// Stand-in for Unity's prefab assets and serializer (Unity engine): builds prefabs from the JSON files
// under Resources/ (the form shared in the README) and clones hierarchies for Instantiate, copying
// serialized fields and pointing references inside the clone at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Clones hierarchies and builds prefabs from JSON in two passes: it first creates every object
    /// and component, then fills fields, so references inside the copy can point at clones. The
    /// loadingAsset flag is set while building so new objects stay out of the scene until the end.
    /// </summary>
    internal static class Prefabs
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        #region Instantiate
        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original is GameObject go) return Clone(go, parent, true);
            if (original is Component c)
            {
                GameObject clone = Clone(c.gameObject, parent, true);
                int i = c.gameObject.components.IndexOf(c);
                return clone.components[i];
            }
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var copy = (Object)Activator.CreateInstance(original.GetType());
            CopyFields(original, copy, new Dictionary<Object, Object>());
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject Clone(GameObject src, Transform parent, bool rename)
        {
            var map = new Dictionary<Object, Object>();
            bool asset = Engine.loadingAsset;
            Engine.loadingAsset = true;
            GameObject root;
            try { root = Build(src, map); }
            finally { Engine.loadingAsset = asset; }
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            if (rename) root.name = src.name + "(Clone)";
            foreach (GameObject g in root.Walk(true)) g.asset = asset;
            if (parent != null) root.transform.SetParent(parent, false);
            else if (!asset) Engine.roots.Add(root);
            if (!asset && root.activeInHierarchy) Engine.ActiveChanged(root, true);
            return root;
        }

        static GameObject Build(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            go.tag = src.tag;
            go.layer = src.layer;
            if (!src.activeSelf) go.SetActive(false);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType());
                n.m_GameObject = go;
                go.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cg = Build(child.gameObject, map);
                cg.transform.m_Parent = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return SerializableType(f.FieldType);
        }

        static bool SerializableType(Type t)
        {
            if (t == typeof(object)) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (t.IsArray) return SerializableType(t.GetElementType());
            // Arrays of arrays and lists of lists pass this check here, though Unity's serializer
            // skips jagged and nested containers.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.IsGenericType || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsSerializable || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (Serialized(f)) f.SetValue(dst, CloneValue(f.GetValue(src), map) ?? Default(f.FieldType, 0));
        }

        /// <summary>Like Unity's serializer, makes a serializable class without needing a parameterless constructor.</summary>
        static object New(Type t)
        {
            return t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>Like Unity's serializer, leaves no serialized string, array, list or serializable class null.</summary>
        internal static void FillDefaults(object obj, int depth = 0)
        {
            for (Type t = obj.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (Serialized(f) && f.GetValue(obj) == null) f.SetValue(obj, Default(f.FieldType, depth));
        }

        static object Default(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            // Nested serializable classes more than six levels down stay null here, a shallower
            // cut-off than Unity's depth limit of ten.
            if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || depth > 6) return null;
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            object o = New(t);
            if (!(o is IList) && !(o is UnityEventBase)) FillDefaults(o, depth + 1);
            return o;
        }

        static object CloneValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object n) ? n : o;
                case UnityEventBase e: return e.ClonePersistent(o => map.TryGetValue(o, out Object n2) ? n2 : o);
                case string _: return v;
                case Array a:
                    Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object x in l) nl.Add(CloneValue(x, map));
                    return nl;
            }
            Type type = v.GetType();
            if (type.IsPrimitive || type.IsEnum) return v;
            // A struct is copied as it stands, so a list or class held in a struct field is shared
            // between original and clone, where Unity's serializer gives the clone its own copy.
            object copy = type.IsValueType ? v : New(type);
            if (!type.IsValueType) CopyFields(v, copy, map);
            return copy;
        }
        #endregion

        #region prefab files
        internal static GameObject Load(string json, string path)
        {
            bool was = Engine.loadingAsset;
            Engine.loadingAsset = true;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                {
                    var pending = new List<KeyValuePair<Component, JsonElement>>();
                    GameObject root = BuildNode(doc.RootElement, pending);
                    foreach (var p in pending)
                        foreach (JsonProperty prop in p.Value.EnumerateObject())
                            if (prop.Name != "type") SetMember(p.Key, prop.Name, prop.Value, root);
                    return root;
                }
            }
            catch (Exception e)
            {
                throw new Exception("prefab " + path + ": " + e.Message, e);
            }
            finally { Engine.loadingAsset = was; }
        }

        static GameObject BuildNode(JsonElement node, List<KeyValuePair<Component, JsonElement>> pending)
        {
            // A node may be an instance of another prefab (Unity's nested prefabs).
            GameObject go = node.TryGetProperty("prefab", out JsonElement pf)
                ? Clone(Resources.Load<GameObject>(pf.GetString()) ?? throw new Exception("no prefab " + pf.GetString()), null, false)
                : new GameObject("GameObject");
            if (node.TryGetProperty("name", out JsonElement n)) go.name = n.GetString();
            if (node.TryGetProperty("active", out JsonElement a) && !a.GetBoolean()) go.SetActive(false);
            if (node.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
            if (node.TryGetProperty("components", out JsonElement comps))
                foreach (JsonElement c in comps.EnumerateArray())
                {
                    string typeName = c.GetProperty("type").GetString();
                    Type type = FindType(typeName) ?? throw new Exception("no type " + typeName);
                    Component comp = type == typeof(RectTransform) || type == typeof(Transform) ? go.transform : go.AddComponent(type);
                    pending.Add(new KeyValuePair<Component, JsonElement>(comp, c));
                }
            if (node.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement c in children.EnumerateArray())
                {
                    GameObject child = BuildNode(c, pending);
                    child.transform.m_Parent = go.transform;
                    go.transform.children.Add(child.transform);
                }
            return go;
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type t)) return t;
            var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(asm =>
            {
                try { return asm.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); }
            });
            t = all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x));
            types[name] = t;
            return t;
        }

        static void SetMember(object target, string name, JsonElement value, GameObject root)
        {
            Type type = target.GetType();
            FieldInfo field = null;
            for (Type t = type; t != null && field == null; t = t.BaseType) field = t.GetField(name, Fields);
            if (field != null)
            {
                if (typeof(UnityEventBase).IsAssignableFrom(field.FieldType))
                {
                    var e = (UnityEventBase)field.GetValue(target);
                    if (e == null) field.SetValue(target, e = (UnityEventBase)Activator.CreateInstance(field.FieldType));
                    AddListeners(e, value, root);
                }
                else field.SetValue(target, Convert(value, field.FieldType, root));
                return;
            }
            // Unity's serializer never sets properties; this loader falls back to any property,
            // public or not, when no field has the name.
            PropertyInfo prop = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (prop == null) throw new Exception(type.Name + " has no member " + name);
            if (typeof(UnityEventBase).IsAssignableFrom(prop.PropertyType))
                AddListeners((UnityEventBase)prop.GetValue(target), value, root);
            else prop.SetValue(target, Convert(value, prop.PropertyType, root));
        }

        static void AddListeners(UnityEventBase e, JsonElement value, GameObject root)
        {
            foreach (JsonElement l in value.EnumerateArray())
            {
                var target = (Object)Convert(l.GetProperty("target"), typeof(Object), root);
                bool hasArg = l.TryGetProperty("arg", out JsonElement arg);
                e.AddPersistentListener(target, l.GetProperty("method").GetString(), hasArg ? Raw(arg) : null, hasArg);
            }
        }

        static object Raw(JsonElement v)
        {
            switch (v.ValueKind)
            {
                case JsonValueKind.String: return v.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Number: return v.TryGetInt64(out long l) ? (object)l : v.GetDouble();
                default: return null;
            }
        }

        static object Convert(JsonElement v, Type type, GameObject root)
        {
            if (v.ValueKind == JsonValueKind.Null) return null;
            if (typeof(Object).IsAssignableFrom(type) && v.ValueKind == JsonValueKind.String)
            {
                string s = v.GetString();
                // A reference is either "res:" plus a Resources path, or "#" plus a path below the
                // root and an optional ":Type"; "#" alone names the root.
                if (s.StartsWith("res:")) return Resources.Load(s.Substring(4), type == typeof(Object) ? typeof(GameObject) : type);
                if (!s.StartsWith("#")) throw new Exception("reference " + s + " needs # or res:");
                string path = s.Substring(1), comp = null;
                int colon = path.IndexOf(':');
                if (colon >= 0) { comp = path.Substring(colon + 1); path = path.Substring(0, colon); }
                Transform t = path.Length == 0 ? root.transform : root.transform.Find(path);
                if (t == null) throw new Exception("no object at " + s);
                if (comp != null)
                {
                    Type ct = FindType(comp) ?? throw new Exception("no type " + comp);
                    return t.gameObject.GetComponent(ct) ?? throw new Exception("no " + comp + " at " + s);
                }
                if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObject;
                return t.gameObject.GetComponent(type) ?? throw new Exception("no " + type.Name + " at " + s);
            }
            if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (type.IsEnum)
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt64());
            if (type.IsPrimitive)
                return System.Convert.ChangeType(v.ValueKind == JsonValueKind.String ? (object)v.GetString() : Raw(v), type, CultureInfo.InvariantCulture);
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                JsonElement[] items = v.EnumerateArray().ToArray();
                Array a = Array.CreateInstance(et, items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(Convert(items[i], et, root), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in v.EnumerateArray()) list.Add(Convert(item, type.GetGenericArguments()[0], root));
                return list;
            }
            object obj = New(type);
            foreach (JsonProperty p in v.EnumerateObject()) SetMember(obj, p.Name, p.Value, root);
            return obj;
        }
        #endregion
    }
}
