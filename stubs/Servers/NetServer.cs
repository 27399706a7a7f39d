// Stand-in for the game server on 127.0.0.1:9191 that TestNetSystem talks to: it reads the connectors'
// framing (one package a line, ended by "\r\n") and answers each package: a JSON package with a reply
// (_id "1") that holds it, any other line by sending it back.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Servers
{
    public class NetServer
    {
        readonly TcpListener listener;
        readonly List<TcpClient> clients = new List<TcpClient>();

        public NetServer(int port = 9191)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public void Start()
        {
            listener.Start();
            Task.Run(Accept);
        }

        public void Stop()
        {
            listener.Stop();
            lock (clients)
                foreach (TcpClient c in clients)
                    c.Close();
        }

        async Task Accept()
        {
            while (true)
            {
                TcpClient c;
                try { c = await listener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                lock (clients)
                    clients.Add(c);
                _ = Task.Run(() => Echo(c));
            }
        }

        async Task Echo(TcpClient c)
        {
            var pending = new List<byte>();
            var buf = new byte[4096];
            try
            {
                NetworkStream s = c.GetStream();
                int n;
                while ((n = await s.ReadAsync(buf, 0, buf.Length)) > 0)
                {
                    for (int i = 0; i < n; i++)
                        pending.Add(buf[i]);
                    int end;
                    while ((end = LineEnd(pending)) >= 0)
                    {
                        // Empty lines are skipped.
                        byte[] line = pending.GetRange(0, end + 2).ToArray();
                        pending.RemoveRange(0, end + 2);
                        if (line[0] == '{')
                            line = Encoding.UTF8.GetBytes("{\"_id\":\"1\",\"data\":" + Encoding.UTF8.GetString(line, 0, end) + "}\r\n");
                        if (end > 0)
                            await s.WriteAsync(line, 0, line.Length);
                    }
                }
            }
            catch (Exception) { }
            lock (clients)
                clients.Remove(c);
            c.Close();
        }

        static int LineEnd(List<byte> b)
        {
            for (int i = 0; i + 1 < b.Count; i++)
                if (b[i] == '\r' && b[i + 1] == '\n')
                    return i;
            return -1;
        }
    }
}
