// Runs the stand-in servers (web on localhost:8080, packages on 127.0.0.1:9191) until the process is killed.
using System;
using System.Threading;

namespace Servers
{
    public static class Program
    {
        public static void Main()
        {
            new WebServer().Start();
            new NetServer().Start();
            Console.WriteLine("listening on http://localhost:8080/ and 127.0.0.1:9191");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
