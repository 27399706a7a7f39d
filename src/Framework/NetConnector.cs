/*
 * Abstract base for network transports. Subclasses implement Connect, Close and the length-aware
 * Send, and raise the connect, close and data events. This class keeps the status, the remote
 * address and the heartbeat timing. Update must be called regularly: while connected, and only if
 * a heartbeat message is set, it sends that message whenever more than HEARTBEAT_TIMEOUT
 * milliseconds have passed since timeMark.
 */
using System;
using UnityEngine;



namespace Framework

{

    public abstract class NetConnector

    {

        public enum Status

        {

            Disconnected,

            Closed,

            Connecting,

            Connected,

        }



        public delegate void OnConnect();



        public delegate void OnClose(string err);



        public delegate void OnData(byte[] data);



        /// <summary>
        /// Value is in milliseconds, and because it is static it is shared by every connector.
        /// </summary>
        public static int HEARTBEAT_TIMEOUT = 20000;



        public abstract event OnConnect onConnect;



        public abstract event OnClose onClose;



        public abstract event OnData onData;



        protected NetConnector()

        {

        }



        public Status CurrentStatus

        {

            get { return status; }

        }



        public bool Connected

        {

            get { return status == Status.Connected; }

        }



        public byte[] MsgHeartbeat { get; set; }



        public void SetAddr(string host, int port)

        {

            remoteHost = host;

            remotePort = port;
        }



        public virtual void Update()

        {

            if (Connected && MsgHeartbeat != null)

            {

                DateTime now = DateTime.Now;

                // timeMark starts at DateTime's default value, so unless a subclass sets it, the
                // first Update after connecting sends a heartbeat at once.
                if ((now - timeMark).TotalMilliseconds > HEARTBEAT_TIMEOUT) {

                    Send(MsgHeartbeat);

                    timeMark = now;
                }

            }

        }



        public bool Connect(string host, int port)

        {

            remoteHost = host;

            remotePort = port;

            return Connect();

        }



        public bool Send(byte[] bytes)

        {

            // Sends the whole array; a null array throws here when its Length is read.
            return Send(bytes, bytes.Length);
        }



        public abstract bool Connect();

        public abstract void Close(string err = "");

        public abstract bool Send(byte[] bytes, int len);



        /// <summary>
        /// Marked volatile so that CurrentStatus and Connected read the latest value written on any
        /// thread.
        /// </summary>
        protected volatile Status status;

        protected string remoteHost = "localhost";

        protected int remotePort = 9191;

        protected DateTime timeMark;

    }

}
