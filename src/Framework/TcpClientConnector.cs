/*
 * A TCP client whose steps chain through asynchronous callbacks. Connect starts a DNS lookup, its
 * callback begins the connect, and the connect callback opens the stream and starts a read loop.
 * Each read hands a copy of its bytes to onData. Send only starts a write, which OnSendCallBack
 * completes. Events raised from these callbacks arrive on whichever thread completes the
 * operation, not through a main-thread queue.
 */
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace Framework
{
    public class TcpClientConnector: NetConnector
    {
        /// <summary>
        /// Each read callback gets at most 1024 bytes, so a longer message reaches onData in
        /// several pieces.
        /// </summary>
        public static int READ_BUF_LEN = 1024;

        protected TcpClient tcpClient;
        protected NetworkStream networkStream;
        private byte[] readBuffer = new byte[READ_BUF_LEN];

        public override event OnConnect onConnect;
        public override event OnClose onClose;
        public override event OnData onData;

        /// <summary>
        /// Returns true even if a connection is already in progress; a closed connector connects
        /// again. DNS errors arrive in the callback.
        /// </summary>
        public override bool Connect()
        {
            if (status == Status.Disconnected || status == Status.Closed)
            {
                status = Status.Connecting;
                Dns.BeginGetHostAddresses(remoteHost, OnDnsGetHostAddressesComplete, null); 
            }
            return true;
        }

        public override void Close(string err = "")
        {
            if (status != Status.Disconnected && status != Status.Closed)
            {
                // The stream and client are closed but the fields keep them; the next connect
                // attempt creates a new TcpClient in the DNS callback.
                if (networkStream != null)
                {
                    networkStream.Close();
                }
                if (tcpClient != null)
                {
                    tcpClient.Close();
                }
                status = Status.Closed;
                if (onClose != null)
                    onClose(err);
            }
        }

        /// <summary>
        /// Returns true as soon as the write is started; a failed write closes the connector later,
        /// in OnSendCallBack.
        /// </summary>
        public override bool Send(byte[] bytes, int len)
        {
            if (status == Status.Connected)
            {
                networkStream.BeginWrite(bytes, 0, len, OnSendCallBack, tcpClient);
                return true;
            }
            return false;
        }

        protected void OnDnsGetHostAddressesComplete(IAsyncResult result)
        {
            try
            {
                IPAddress[] address = Dns.EndGetHostAddresses(result);
                tcpClient = new TcpClient();
                // Every address from the lookup is handed to BeginConnect.
                tcpClient.BeginConnect(address, remotePort, OnConnectComplete, tcpClient);
            }
            catch (Exception e)
            {
                Close("Get host address error: " + e.Message);
            }
        }

        protected void OnConnectComplete(IAsyncResult result)
        {
            try
            {
                tcpClient.EndConnect(result);
                networkStream = tcpClient.GetStream();
                status = Status.Connected;
                if (onConnect != null)
                    onConnect();
                // The first read is started once the status is Connected and onConnect has fired,
                // so no data arrives before them.
                networkStream.BeginRead(readBuffer, 0, readBuffer.Length, OnReadCallBack, readBuffer);
            }
            catch (Exception e)
            {
                Close("Connect error: " + e.Message);
            }
        }

        protected void OnReadCallBack(IAsyncResult result)
        {
            // A reset or closed stream throws here; it closes the connector.
            int numberOfBytesRead = 0;
            try
            {
                numberOfBytesRead = networkStream.EndRead(result);
            }
            catch (Exception e)
            {
                Close("Read error: " + e.Message);
                return;
            }
            // Zero bytes means the remote side has finished sending.
            if (numberOfBytesRead <= 0)
            {
                Close("Connection is closed by server.");
                return;
            }
            // onData gets a copy because the next BeginRead below reuses readBuffer.
            byte[] tmp = new byte[numberOfBytesRead];
            Buffer.BlockCopy(readBuffer, 0, tmp, 0, numberOfBytesRead);
            if (onData != null)
                onData(tmp);

            // Each completed read starts the next one, so the loop runs until a read fails or
            // returns zero.
            networkStream.BeginRead(readBuffer, 0, readBuffer.Length, OnReadCallBack, readBuffer);
        }

        protected void OnSendCallBack(IAsyncResult result)
        {
            try
            {
                networkStream.EndWrite(result);
            }
            catch (System.Exception e)
            {
                Close("Send error: " + e.Message);
            }
        }
    }
}
