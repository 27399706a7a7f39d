/*
 * Front end for a network session that pairs a connector and a packing format, each created by
 * name. Outgoing bytes go straight to the connector when it is connected; otherwise they are
 * queued and a connect is started, and the queue is flushed when the connector reports a
 * connection. Incoming data is passed to the packing's Unpack, and messages reported through the
 * packing's onMsg reach subscribers here. Connect and close subscriptions are forwarded to the
 * connector. The connector's heartbeat is driven by the "app_update" event.
 */
using System.Collections.Generic;
using UnityEngine;



namespace Framework

{

    public class NetRequest

    {

        public event NetConnector.OnConnect onConnect

        {

            add { netConnector.onConnect += value; }

            remove { netConnector.onConnect -= value; }

        }



        public event NetConnector.OnClose onClose

        {

            add { netConnector.onClose += value; }

            remove { netConnector.onClose -= value; }

        }



        /// <summary>
        /// Subscribers attach to the packing that is current at that moment; assigning a new
        /// NetPacking later leaves them on the old one.
        /// </summary>
        public event EventDelegate onMsg

        {

            add { NetPacking.onMsg += value; }

            remove { NetPacking.onMsg -= value; }

        }



        public NetRequest(string packing = "json", string connector = "socket")

        {

            netConnector = NetConnectorFactory.Create(connector);

            netConnector.onConnect += this.OnConnect;

            netConnector.onClose += this.OnClose;

            netConnector.onData += this.OnData;



            // Assigned through the property, so the connector's MsgHeartbeat is set too.
            NetPacking = NetPackingFactory.Create(packing);



            Common.OnEvent("app_update", this.OnUpdate);

        }



        ~NetRequest()

        {

            Common.OffEvent("app_update", this.OnUpdate);

        }



        public NetConnector Connector

        {

            get { return netConnector; }

        }



        public NetPacking NetPacking

        {

            get { return netPacking; }

            set { SetNetPacking(value); }

        }



        public string Host { get; set; }

        public int Port { get; set; }



        public bool Connected

        {

            get { return netConnector.CurrentStatus == NetConnector.Status.Connected; }

        }



        public void Connect()

        {

            netConnector.Connect(Host, Port);

        }



        public void Close()

        {

            netConnector.Close();
        }



        public void Send(byte[] bytes)

        {

            if (bytes == null || bytes.Length <= 0)

                return;



            // If the send fails while connected, the bytes fall through to the queue and a new
            // connect is attempted.
            if (Connected && netConnector.Send(bytes))

                return;



            queueSend.Enqueue(bytes);

            Connect();

        }



        public void Send(object obj)

        {

            Send(netPacking.Pack(obj));
        }



        public void Update()

        {

            netConnector.Update();
        }



        private void OnUpdate(params object[] args)

        {

            Update();
        }



        private void OnConnect()

        {

            // Queued sends are flushed in order and their results are ignored, so a send that
            // fails here is not queued again.
            while (queueSend.Count > 0)

            {

                byte[] bytes = queueSend.Dequeue();

                netConnector.Send(bytes);

            }

        }



        private void OnClose(string err)

        {

        }



        

        private void OnData(byte[] data)

        {

            // The array Unpack returns is not used here; messages reach listeners only through the
            // packing's onMsg.
            if (NetPacking != null)

                NetPacking.Unpack(data);

            else

                Debug.LogWarning("NetRequest OnData NetPacking invalid.");

        }



        private void SetNetPacking(NetPacking p)

        {

            netPacking = p;

            // Assigning a null packing leaves the previous heartbeat message on the connector.
            if (p != null)

                netConnector.MsgHeartbeat = netPacking.MsgHeartBeat;

        }



        private NetConnector netConnector;

        private NetPacking netPacking;

        private Queue<byte[]> queueSend = new Queue<byte[]>();

    }

}
