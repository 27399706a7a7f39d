/*
 * Maps the exact names "socket" and "tcpclient" to new connectors; any other name, including a
 * different letter case, gives null.
 */
using UnityEngine;

namespace Framework
{
    public class NetConnectorFactory
    {
        public static NetConnector Create(string name)
        {
            switch (name)
            {
                case "socket":
                    return new SocketConnector();
                case "tcpclient":
                    return new TcpClientConnector();
            }
            return null;
        }
    }
}
