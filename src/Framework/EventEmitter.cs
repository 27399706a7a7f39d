using System.Collections.Generic;

namespace Framework
{
    /// <summary>
    /// A list of named events, as BaseScript keeps for each script.
    /// </summary>
    public class EventEmitter : IEventEmitter
    {
        protected Dictionary<string, List<EventDelegate>> events = new Dictionary<string, List<EventDelegate>>();

        public void OnEvent(string name, EventDelegate cb)
        {
            List<EventDelegate> cbs = null;
            if (!events.TryGetValue(name, out cbs))
            {
                cbs = new List<EventDelegate>(4);
                events[name] = cbs;
            }
            // The same callback is added at most once per name.
            if (!cbs.Contains(cb))
            {
                cbs.Add(cb);
            }
        }

        public void OffEvent(string name, EventDelegate cb)
        {
            List<EventDelegate> cbs = null;
            if (events.TryGetValue(name, out cbs))
            {
                cbs.Remove(cb);
            }
        }

        public void EmitEvent(string name, params object[] args)
        {
            List<EventDelegate> cbs = null;
            if (events.TryGetValue(name, out cbs))
            {
                // A copy is walked, so a callback that removes itself does not make the next one miss it.
                foreach (EventDelegate cb in cbs.ToArray())
                {
                    cb(args);
                }
            }
        }

        public bool IsOnEvent(string name)
        {
            List<EventDelegate> cbs = null;
            return events.TryGetValue(name, out cbs) && cbs.Count > 0;
        }
    }
}
