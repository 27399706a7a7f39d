// Stand-in for the test web server on localhost:8080 that TestAssetSystem's GET and POST call: it answers
// each request with what it received (method, path, query and posted fields).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Servers
{
    public class WebServer
    {
        readonly HttpListener listener = new HttpListener();

        public WebServer(int port = 8080)
        {
            listener.Prefixes.Add("http://localhost:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            Task.Run(Serve);
        }

        public void Stop()
        {
            listener.Close();
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext c;
                try { c = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                string body;
                using (var r = new StreamReader(c.Request.InputStream, Encoding.UTF8))
                    body = r.ReadToEnd();
                // e.g. "GET /server/get.php user=jdoe&pwd=123" or "POST /server/post.php user=jdoe&pwd=123"
                string answer = c.Request.HttpMethod + " " + c.Request.Url.AbsolutePath
                    + (c.Request.Url.Query.Length > 1 ? " " + c.Request.Url.Query.Substring(1) : "")
                    + (body.Length > 0 ? " " + body : "");
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                c.Response.ContentType = "text/plain; charset=utf-8";
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                c.Response.Close();
            }
        }
    }
}
