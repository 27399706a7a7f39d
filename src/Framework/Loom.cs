/*
 * Hands work from any thread to the main thread. QueueOnMainThread adds to a static list under its
 * lock, and the one Loom object's Update runs the queued actions. Initialize must be called first,
 * on the main thread, to create that object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// Runs actions queued from any thread on the main thread, at the next Update.
    /// </summary>
    public class Loom : MonoBehaviour
    {
        static Loom instance;
        static List<Action> actions = new List<Action>();
        List<Action> running = new List<Action>();

        public static void Initialize()
        {
            if (!instance)
            {
                GameObject go = new GameObject("Loom");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<Loom>();
            }
        }

        public static void QueueOnMainThread(Action action)
        {
            lock (actions)
            {
                actions.Add(action);
            }
        }

        void Update()
        {
            lock (actions)
            {
                // The actions are copied and the queue cleared under the lock, then run outside
                // it, so other threads wait only for the copy. An action queued during the run
                // waits for the next frame.
                running.AddRange(actions);
                actions.Clear();
            }
            foreach (Action a in running)
            {
                a();
            }
            running.Clear();
        }
    }
}
