// Stand-in for UnityEngine.Events (UnityEvent, UnityEvent<T0>, UnityEvent<T0,T1>, UnityAction): listeners set in a prefab are persistent (called by method name), then the ones added in code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    /// <summary>
    /// Persistent listeners are found by name through reflection on every Invoke, not bound from
    /// serialized call data as in Unity: a stored argument is converted to the one parameter
    /// (string "3" to int 3, or a name to an enum), else the event's arguments are passed when
    /// their count and types fit, else a parameterless method is called; a missing method is logged
    /// and skipped.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        class PersistentCall
        {
            public Object target;
            public string method;
            public object arg;
            public bool hasArg;
        }

        readonly List<PersistentCall> persistent = new List<PersistentCall>();
        readonly List<Delegate> calls = new List<Delegate>();

        public int GetPersistentEventCount() { return persistent.Count; }

        /// <summary>
        /// Public here, though Unity's runtime API has no such method, only the editor's
        /// UnityEventTools.
        /// </summary>
        public void AddPersistentListener(Object target, string method, object arg, bool hasArg)
        {
            persistent.Add(new PersistentCall { target = target, method = method, arg = arg, hasArg = hasArg });
        }

        /// <summary>A new event of the same type with the persistent listeners, targets remapped (for Instantiate).</summary>
        public UnityEventBase ClonePersistent(Func<Object, Object> remap)
        {
            var e = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (PersistentCall c in persistent)
                e.AddPersistentListener(c.target == null ? null : remap(c.target), c.method, c.arg, c.hasArg);
            return e;
        }

        /// <summary>Removes the listeners added in code; persistent ones stay.</summary>
        public void RemoveAllListeners() { calls.Clear(); }

        protected void AddCall(Delegate d) { calls.Add(d); }

        /// <summary>Runs the persistent listeners with the event's arguments and returns the code listeners to call.</summary>
        protected List<Delegate> Call(object[] args)
        {
            foreach (PersistentCall c in persistent.ToArray())
            {
                if (c.target == null) continue;
                Type type = c.target.GetType();
                object[] a = new object[0];
                MethodInfo m;
                if (c.hasArg)
                {
                    m = Find(type, c.method, p => p.Length == 1);
                    if (m != null) a = new[] { Convert(c.arg, m.GetParameters()[0].ParameterType) };
                }
                else
                {
                    m = args.Length > 0 ? Find(type, c.method, p => Fits(p, args)) : null;
                    if (m != null) a = args;
                    else m = Find(type, c.method, p => p.Length == 0);
                }
                if (m == null)
                {
                    Debug.LogError("UnityEvent: no method " + c.method + " on " + type.FullName);
                    continue;
                }
                try { m.Invoke(c.target, a); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            return new List<Delegate>(calls);
        }

        static MethodInfo Find(Type type, string name, Func<ParameterInfo[], bool> fits)
        {
            for (Type t = type; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && fits(m.GetParameters())) return m;
            return null;
        }

        static bool Fits(ParameterInfo[] p, object[] args)
        {
            if (p.Length != args.Length) return false;
            for (int i = 0; i < p.Length; i++)
                if (args[i] == null ? p[i].ParameterType.IsValueType : !p[i].ParameterType.IsInstanceOfType(args[i])) return false;
            return true;
        }

        static object Convert(object v, Type t)
        {
            if (v == null || t.IsInstanceOfType(v)) return v;
            if (t.IsEnum) return v is string s ? Enum.Parse(t, s) : Enum.ToObject(t, v);
            return System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void Invoke()
        {
            foreach (UnityAction d in Call(new object[0])) d();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> d in Call(new object[] { arg0 })) d(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> d in Call(new object[] { arg0, arg1 })) d(arg0, arg1);
        }
    }
}
