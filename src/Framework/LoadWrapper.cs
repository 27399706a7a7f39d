/*
 * Common shape for asynchronous loads: poll progress and completion, or yield Load() inside a
 * coroutine.
 */
using UnityEngine;
using System.Collections;

namespace Framework
{
    public abstract class LoadWrapper
    {
        public abstract float Progress { get; }
        public abstract bool IsDone { get; }
        public abstract object Operation { get; }
        public abstract IEnumerator Load();
    }
}
