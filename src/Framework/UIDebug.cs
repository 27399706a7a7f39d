/*
 * Shows an on-screen overlay of recent log lines plus a Flag0 value. Awake registers the instance,
 * builds a Canvas with a child Text and subscribes to Application.logMessageReceived. OnLog keeps
 * the last lines in a static list, and Refresh rewrites the text whenever a line arrives or Flag0
 * changes. Flag0 is static, so a value set before the panel exists shows once it does.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Framework
{
    /// <summary>
    /// An on-screen panel with the last log lines and Flag0. Setup(true) makes it; an object
    /// carrying this component in a scene makes it too.
    /// </summary>
    public class UIDebug : MonoBehaviour
    {
        const int maxLines = 10;

        static UIDebug instance;
        static List<string> lines = new List<string>();
        static string flag0 = string.Empty;

        Text text;

        public static string Flag0
        {
            get { return flag0; }
            set
            {
                flag0 = value;
                Refresh();
            }
        }

        public static void Setup(bool setup)
        {
            if (setup && !instance)
            {
                new GameObject("UIDebug").AddComponent<UIDebug>();
            }
            else if (!setup && instance)
            {
                Destroy(instance.gameObject);
            }
        }

        static void OnLog(string condition, string stackTrace, LogType type)
        {
            lines.Add(type + ": " + condition);
            // With maxLines at 10, the eleventh line pushes out the oldest, so the panel holds at
            // most ten lines.
            if (lines.Count > maxLines)
                lines.RemoveAt(0);
            Refresh();
        }

        static void Refresh()
        {
            if (instance)
            {
                instance.text.text = string.Join("\n", lines.ToArray()) + "\nFlag0: " + flag0;
            }
        }

        void Awake()
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            gameObject.GetAddComponent<Canvas>();
            GameObject go = new GameObject("Text");
            go.transform.SetParent(transform, false);
            text = go.AddComponent<Text>();
            Application.logMessageReceived += OnLog;
            Refresh();
        }

        void OnDestroy()
        {
            Application.logMessageReceived -= OnLog;
            // Awake of a later panel may already have replaced instance, so the reference is
            // cleared only if it is still this one.
            if (instance == this)
                instance = null;
        }
    }
}
