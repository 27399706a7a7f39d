/*
 * A non-blocking socket client driven by polling. Connect starts an asynchronous DNS lookup, and
 * Loom passes the result to the main thread, where the socket is created and a non-blocking
 * connect begins. Update must then be called regularly. While connecting it polls for failure,
 * completion or timeout; once connected it drains readable bytes into a fixed receive buffer and
 * raises onData. Send writes synchronously and closes the connection on any failed or partial
 * write.
 */
using System;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace Framework
{
/// <summary>
/// WARNING: WHEN FAILED TO SEND, YOU NEED TO RECONNECT, BECAUSE CANNOT RESEND
/// </summary>
public class SocketConnector: NetConnector
{
    /// <summary>
    /// The message limit is 262144 bytes, and the send and receive buffers are twice that, 524288
    /// bytes.
    /// </summary>
    public static int MAX_MSG_SIZE = 1024 * 256;
    public static int SEND_BUF_SIZE = 2 * MAX_MSG_SIZE;
    public static int RECV_BUF_SIZE = 2 * MAX_MSG_SIZE;
    //milliseconds
    public static int CONNECT_TIMEOUT = 10000;
    private Socket s;
    private byte[] buffer = new byte[RECV_BUF_SIZE];
    /// <summary>
    /// bufferLen counts bytes received into buffer and bufferOffset counts those already passed to
    /// Handle; the bytes between them are waiting to be handled.
    /// </summary>
    private int bufferLen;
    private int bufferOffset;
    private IPAddress[] ipAddress;

    public bool Create(AddressFamily family = AddressFamily.InterNetwork, SocketType type = SocketType.Stream)
    {
        // Any previous socket is released first, without closing the connect that is under way.
        if (s != null)
            s.Close();
        s = new Socket(family, type, ProtocolType.IP);
        s.SendBufferSize = SEND_BUF_SIZE;
        s.ReceiveBufferSize = RECV_BUF_SIZE;
        // In non-blocking mode, Connect, Send and Receive throw WouldBlock or InProgress instead
        // of waiting, and the callers below handle those codes.
        s.Blocking = false;
        return true;
    }

    public override event OnConnect onConnect;
    public override event OnClose onClose;
    public override event OnData onData;

    public override void Close(string err = "")
    {
        // Acts only when status is neither Disconnected nor Closed, so onClose fires once per
        // connection. The buffer counters are reset so a reconnect starts with an empty buffer.
        if (status != Status.Disconnected && status != Status.Closed)
        {
            if (s != null)
            {
                s.Close();
                s = null;
            }
            status = Status.Closed;
            bufferLen = 0;
            bufferOffset = 0;
            if (onClose != null)
                onClose(err);
        }
    }

    public override bool Connect()
    {
        // Only a connector in the Disconnected or Closed state starts a connection, so a closed
        // connector reconnects.
        if (status != Status.Disconnected && status != Status.Closed)
            return true;
        status = Status.Connecting;
        Debug.Log(string.Format("connecting {0}:{1}", remoteHost, remotePort));
        try
        {
            // An exception thrown while starting the lookup closes the connector at once; later
            // failures arrive in the callback.
            Dns.BeginGetHostAddresses(remoteHost, OnDnsGetHostAddresses, null);
        }
        catch (Exception e)
        {
            Close("Connect error: " + e.Message);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Runs on the thread that completes the lookup, so it only stores the addresses and queues the
    /// rest, failures included, onto the main thread through Loom.
    /// </summary>
    private void OnDnsGetHostAddresses(IAsyncResult result)
    {
        try
        {
            ipAddress = Dns.EndGetHostAddresses(result);
            Framework.Loom.QueueOnMainThread(OnDnsGetHostAddressesMain);
        }
        catch (Exception e)
        {
            ipAddress = null;
            Loom.QueueOnMainThread(() => {
                Close("Connect error: DnsGetHostAddresses " + e.Message);
            });
        }
    }

    private void OnDnsGetHostAddressesMain()
    {
        try
        {
            if (ipAddress == null)
            {
                Close("Connect error: dns get host failed");
                return;
            }
            // The socket takes the family of the first address, while Connect gets every address.
            // An empty address list throws IndexOutOfRangeException, which the last catch turns
            // into Close.
            if (!Create(ipAddress[0].AddressFamily))
            {
                Close("Connect error: create socket failed.");
                return;
            }
            s.Connect(ipAddress, remotePort);
        }
        catch (SocketException e)
        {
            // Would block or in progress: a non-blocking connect is still pending, so Update
            // finishes it and timeMark starts the timeout.
            if (e.SocketErrorCode == SocketError.WouldBlock || e.SocketErrorCode == SocketError.InProgress)
            {
                timeMark = DateTime.Now;
            }
            else
            {
                Close("Connect error: " + e.Message);
            }
            return;
        }
        catch (Exception e)
        {
            Close("Connect error: " + e.Message);
            return;
        }
        OnConnect();
    }

    public override bool Send(byte[] buffer, int len)
    {
        if (!Connected)
            return false;
        if (len == -1)
            len = buffer.Length;
        int sendLen = -1;
        try
        {
            sendLen = s.Send(buffer, len, SocketFlags.None);
        }
        catch (SocketException e)
        {
            // On a non-blocking socket WouldBlock means the kernel send buffer is full, and like a
            // short write below it closes the connection.
            if (e.SocketErrorCode == SocketError.WouldBlock)
            {
                Close("Send error: socket send buffer is full.");
                return false;
            }
            Close("Send error: " + e.Message);
            return false;
        }
        catch (Exception e)
        {
            Close("Send error: " + e.Message);
            return false;
        }
        if (sendLen < len)
        {
            Close("Send error: socket send buffer has not enough space.");
            return false;
        }
        timeMark = DateTime.Now;
        return true;
    }

    public override void Update() 
    {
        if (s == null)
            return;
        if (Connected)
        {
            // Readable also covers an orderly close by the peer, which Receive then reports as 0
            // bytes.
            if (s.Poll(0, SelectMode.SelectRead))
            {
                int readLen = -1;
                try
                {
                    // New bytes land after bufferLen. Because bufferLen is cut back whenever it
                    // passes 262144, each read has at least 262144 bytes of room.
                    readLen = s.Receive(buffer, bufferLen, RECV_BUF_SIZE - bufferLen, SocketFlags.None);
                }
                catch (SocketException e)
                {
                    if (e.SocketErrorCode == SocketError.WouldBlock)
                    {
                    }
                    else
                        Close("Update Receive error: " + e.Message);
                }
                catch (Exception e)
                {
                    Close("Update Receive error: " + e.Message);
                }
                if (readLen == 0)
                {
                    Close("Update: connection is closed by server.");
                }
                else if (readLen > 0)
                {
                    bufferLen += readLen;
                    int handled = Handle(buffer, bufferOffset, bufferLen - bufferOffset);
                    if (handled >= 0)
                    {
                        // Handle returns the new offset; for example, with bufferOffset 0 and 1000
                        // bytes read, it returns 1000 and rest is 0.
                        bufferOffset = handled;
                        int rest = bufferLen - bufferOffset;
                        if (rest == RECV_BUF_SIZE)
                        {
                            Close("Update: receive buffer is full.");
                        }
                        else if (bufferLen > MAX_MSG_SIZE)
                        {
                            // Bytes stay behind the handled point until bufferLen exceeds 262144.
                            // Then any unhandled rest moves to the front: 300 bytes at offset
                            // 270000 move to index 0, and bufferLen becomes 300.
                            if (rest > 0)
                            {
                                Buffer.BlockCopy(buffer, bufferOffset, buffer, 0, rest);
                                bufferLen = rest;
                                bufferOffset = 0;
                            }
                            else
                            {
                                bufferLen = 0;
                                bufferOffset = 0;
                            }
                        }
                    }
                }
            }
            base.Update();
        }
        else
        {
            // While the connect is pending, an error state fails it and writability means it
            // completed. Otherwise the wait is timed from timeMark, so the first Update at least
            // 10000 ms after the connect began closes it.
            if (s.Poll(0, SelectMode.SelectError))
            {
                Close("Update: connect failed with error.");
            }
            else if (s.Poll(0, SelectMode.SelectWrite))
            {
                OnConnect();
            }
            else
            {
                if ((DateTime.Now - timeMark).TotalMilliseconds >= CONNECT_TIMEOUT) 
                {
                    Close("Update: connect timeout.");
                }
            }
        }
    }

    /// <summary>
    /// Passes the whole unhandled span on as one copied array, so listeners may keep it while
    /// buffer is reused, and reports all of it as handled.
    /// </summary>
    private int Handle(byte[] buf, int offset, int count)
    {
        byte[] msg = new byte[count];
        Buffer.BlockCopy(buf, offset, msg, 0, count);
        OnData(msg);
        return offset + count;
    }

    private void OnConnect()
    {
        status = Status.Connected;
        timeMark = DateTime.Now;
        if (onConnect != null)
            onConnect();
    }

    private void OnData(byte[] data)
    {
        if (onData != null)
            onData(data);
    }
}
}
