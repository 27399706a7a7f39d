/*
 * Declares callback signatures and an emitter contract for subscribing to, unsubscribing from,
 * emitting and checking named events with any arguments.
 */
using Net.Json;


namespace Framework
{
    public delegate void EventDelegate(params object[] args);

    public delegate void VoidDelegate();

    public interface IEventEmitter
    {
        void OnEvent(string name, EventDelegate cb);
        void OffEvent(string name, EventDelegate cb);

        void EmitEvent(string name, params object[] args);

        bool IsOnEvent(string name);
    }

}
