using UnityEngine;

namespace Framework
{
    /// <summary>
    /// One json connection over a socket (NetRequest). Emits on itself "connected" and, for each
    /// package received that no registered PJson type handles, its "_id" with the parsed object.
    /// Packages are registered on NetPackingJson.Instance.
    /// </summary>
    public class NetSystem : SystemBase
    {
        public string host = "localhost";
        public int port = 9191;

        private NetRequest request;

        protected override void Init()
        {
            base.Init();
            request = new NetRequest("json", "socket");
            request.NetPacking = NetPackingJson.Instance;
            request.onConnect += OnConnect;
            request.onMsg += OnMsg;
        }

        public void Connect()
        {
            request.Host = host;
            request.Port = port;
            request.Connect();
        }

        public void Send(byte[] bytes)
        {
            request.Host = host;
            request.Port = port;
            request.Send(bytes);
        }

        void OnConnect()
        {
            EmitEvent("connected");
        }

        void OnMsg(params object[] args)
        {
            EmitEvent((string)args[0], args[1]);
        }
    }
}
