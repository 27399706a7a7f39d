using System.Collections;
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// A system on the App object. App prepares the systems one after another; Prepare does its
    /// work when it is called, and the enumerator it returns only lets the caller wait.
    /// </summary>
    public class SystemBase : BaseScript
    {
        protected bool prepared = false;

        public string Name { get; set; }

        public bool Prepared
        {
            get { return prepared; }
        }

        public virtual IEnumerator Prepare()
        {
            prepared = true;
            return Done();
        }

        public virtual void Unprepare()
        {
            prepared = false;
        }

        IEnumerator Done()
        {
            yield break;
        }
    }
}
