// Plain stand-in for the Silverlight plug-in's browser network stack: a read from the table server
// comes back whole, so its stream can be measured and rewound (WebClient's OpenRead result), as the
// plug-in's was. .NET's WebClient uses it through WebRequest.RegisterPrefix; uploads keep .NET's
// HttpWebRequest. Bitmaps and media that name the site of origin read through it too.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace System.Windows
{
    internal sealed class BrowserHttp : IWebRequestCreate
    {
        static readonly HttpClient client = new HttpClient();
        static bool registered;

        /// <summary>Reads from the table server: localhost at any port, and its saved files at the address that 001 names.</summary>
        internal static void Register()
        {
            if (registered) return;
            registered = true;
            WebRequest.RegisterPrefix("http://localhost:", new BrowserHttp());
            WebRequest.RegisterPrefix("http://127.0.0.1:12389/saved/", new BrowserHttp());
        }

        public WebRequest Create(Uri uri) { return new Request(uri); }

        /// <summary>Whether a URI names the site of origin or an http address rather than a component.</summary>
        internal static bool IsRemote(Uri uri)
        {
            return uri.IsAbsoluteUri ? uri.Scheme.StartsWith("http") : !uri.OriginalString.Contains(";component/");
        }

        static Uri Resolve(Uri uri)
        {
            if (uri.IsAbsoluteUri) return uri;
            Uri source = Application.Current?.Host.Source;
            return source == null ? null : new Uri(source, uri);
        }

        /// <summary>Reads a site-of-origin or http URI off the table server, answering on the dispatcher.</summary>
        internal static void Fetch(Uri uri, Action<byte[]> done)
        {
            Uri absolute = Resolve(uri);
            var dispatcher = Threading.Dispatcher.Main;
            if (absolute == null) { dispatcher.BeginInvoke(() => done(null)); return; }
            client.GetAsync(absolute).ContinueWith(t =>
            {
                byte[] bytes = null;
                if (t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion && t.Result.IsSuccessStatusCode)
                    bytes = t.Result.Content.ReadAsByteArrayAsync().Result;
                dispatcher.BeginInvoke(() => done(bytes));
            });
        }

        sealed class Request : WebRequest
        {
            readonly Uri uri;
            public Request(Uri uri) { this.uri = uri; }

            public override string Method { get; set; } = "GET";
            public override WebHeaderCollection Headers { get; set; } = new WebHeaderCollection();
            public override long ContentLength { get; set; }

            public override WebResponse GetResponse()
            {
                HttpResponseMessage m = client.GetAsync(uri).GetAwaiter().GetResult();
                var response = new Response(m.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
                if (!m.IsSuccessStatusCode)
                    throw new WebException("The remote server returned an error: (" + (int)m.StatusCode + ").", null, WebExceptionStatus.ProtocolError, response);
                return response;
            }

            public override IAsyncResult BeginGetResponse(AsyncCallback callback, object state)
            {
                Task<WebResponse> t = Task.Run(GetResponse);
                var tcs = new TaskCompletionSource<WebResponse>(state);
                t.ContinueWith(done =>
                {
                    if (done.IsFaulted) tcs.TrySetException(done.Exception.InnerExceptions);
                    else tcs.TrySetResult(done.Result);
                    callback?.Invoke(tcs.Task);
                });
                return tcs.Task;
            }

            public override WebResponse EndGetResponse(IAsyncResult asyncResult)
            {
                return ((Task<WebResponse>)asyncResult).GetAwaiter().GetResult();
            }
        }

        sealed class Response : WebResponse
        {
            readonly byte[] body;
            public Response(byte[] body) { this.body = body; }
            public override long ContentLength { get { return body.Length; } set { } }
            public override Stream GetResponseStream() { return new MemoryStream(body, false); }
        }
    }
}
