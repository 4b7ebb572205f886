// Plain stand-in for the table's local server: serves saved/ and Plugins/ from a content folder and takes SaveFile posts.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace TableServer
{
    public sealed class Server : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly object writeLock = new object();

        public Server(string contentDirectory, int port)
        {
            ContentDirectory = Path.GetFullPath(contentDirectory);
            Port = port;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add("http://localhost:" + port + "/");
        }

        public string ContentDirectory { get; }
        public int Port { get; }

        public void Start()
        {
            listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Dispose()
        {
            try { listener.Close(); } catch (Exception) { }
        }

        private async Task AcceptLoop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { if (!listener.IsListening) return; continue; }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var request = context.Request;
                string raw = request.RawUrl.StartsWith('/') ? request.RawUrl.Split('?')[0] : request.Url.AbsolutePath;
                string path = Uri.UnescapeDataString(raw);
                string[] parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
                int status = 404;
                byte[] body = Array.Empty<byte>();
                string contentType = "application/octet-stream";
                if (parts.Length >= 3 && Array.IndexOf(parts, "..") < 0 && path.IndexOf('\\') < 0)
                {
                    string first = parts[0];
                    bool isGet = request.HttpMethod == "GET" || request.HttpMethod == "HEAD";
                    if (isGet && (first == "saved" || (first == "Plugins" && parts.Length >= 4)))
                    {
                        string file = Path.Combine(ContentDirectory, string.Join(Path.DirectorySeparatorChar, parts));
                        if (File.Exists(file)) { status = 200; body = File.ReadAllBytes(file); }
                    }
                    else if (request.HttpMethod == "POST" && first == "SaveFile" && parts.Length == 3)
                    {
                        string action = request.QueryString["action"] ?? request.Headers["action"];
                        if (action == "new" || action == "append")
                        {
                            var data = new MemoryStream();
                            request.InputStream.CopyTo(data);
                            string dir = Path.Combine(ContentDirectory, "saved", parts[1]);
                            lock (writeLock)
                            {
                                Directory.CreateDirectory(dir);
                                using (var stream = new FileStream(Path.Combine(dir, parts[2]), action == "new" ? FileMode.Create : FileMode.Append))
                                    data.WriteTo(stream);
                            }
                            status = 200;
                            body = Encoding.UTF8.GetBytes("OK");
                            contentType = "text/plain";
                        }
                    }
                }
                response.StatusCode = status;
                response.ContentType = contentType;
                response.ContentLength64 = body.Length;
                if (request.HttpMethod != "HEAD") response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception)
            {
                try { response.StatusCode = 500; } catch (Exception) { }
            }
            finally
            {
                try { response.Close(); } catch (Exception) { }
            }
        }
    }
}
