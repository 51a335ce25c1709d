// Stand-in for the product's download servers (cloud config, hypothesis groups, addin and service
// packages): serves the files of one folder over http on 127.0.0.1, by path, with an ETag (the
// file's SHA-256) and 304 for a matching If-None-Match. Start:
//   mono DownloadServerStandIn.exe <port> <folder>      (Enter ends it; started with & it runs until killed)
// Other stand-ins over a folder of data (stubs/PartsSale) answer by their own Answer on its listener.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Threading;

namespace DownloadServerStandIn
{
    public class DownloadServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _root;

        public DownloadServer(int port, string root)
        {
            _root = Path.GetFullPath(root);
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "DownloadServer" }.Start();
        }

        public static int Main(string[] args) => Run(args, (port, folder) => new DownloadServer(port, folder));

        protected static int Run(string[] args, Func<int, string, DownloadServer> start)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine($"usage: {AppDomain.CurrentDomain.FriendlyName} <port> <folder>");
                return 2;
            }
            using (start(int.Parse(args[0]), args[1]))
            {
                Console.WriteLine($"serving {args[1]} on http://127.0.0.1:{args[0]}/ (Enter ends)");
                // Started without an input (in the background, `... &`), it serves until it is killed.
                if (Console.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                using (var response = context.Response)
                {
                    Answer(context.Request, response, _root);
                }
            }
        }

        protected virtual void Answer(HttpListenerRequest request, HttpListenerResponse response, string root)
        {
            var path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/')));
            if (!path.StartsWith(root) || !File.Exists(path))
            {
                response.StatusCode = 404;
                return;
            }
            var content = File.ReadAllBytes(path);
            string etag;
            using (var sha = SHA256.Create())
                etag = "\"" + BitConverter.ToString(sha.ComputeHash(content)).Replace("-", "") + "\"";
            response.Headers["ETag"] = etag;
            if (request.Headers["If-None-Match"] == etag)
            {
                response.StatusCode = 304;
                return;
            }
            response.ContentLength64 = content.Length;
            response.OutputStream.Write(content, 0, content.Length);
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
