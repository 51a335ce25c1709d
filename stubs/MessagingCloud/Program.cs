// Stand-in for the messaging addin's cloud servers on 127.0.0.1, answering from a folder of data:
//   GET/HEAD /enm/sift/msgs/<file>   the file download server: <folder>/<file> with an ETag of its content; an XML
//                                    file is served signed (enveloped XML signature) with <folder>/signer.pfx
//                                    (password "test") when that file is there, as the real server serves it signed
//   GET /cms/<digest>?lang&geo&getall the CMS digest server: <folder>/<digest>-<lang>-<geo>.json, else <digest>.json
//   POST /upe/auth/registerDevice    UPE device registration: a body with registration.timeStamp, registration.cnonce
//                                    and identity.anonDeviceId registers that device ({"code":200}); the proof of
//                                    work is not checked (its salt is a placeholder in the code)
//   POST /upe/recommendation/v1/campaigns  the campaigns of <folder>/campaigns.json for a registered device (else
//                                    401); a campaign with "geo" is only given to a context GEO in that list
// Usage: mono MessagingCloudStandIn.exe <port> <folder>. Each request is printed on a line.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using Newtonsoft.Json.Linq;

namespace MessagingCloudStandIn
{
    internal static class Program
    {
        private static readonly ConcurrentDictionary<string, bool> Devices = new ConcurrentDictionary<string, bool>();
        private static string _folder;

        private static void Main(string[] args)
        {
            _folder = args[1];
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{args[0]}/");
            listener.Start();
            Console.WriteLine("cloud stand-in ready");
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Serve(context);
                }
                catch (Exception e)
                {
                    Reply(context, 500, e.Message);
                }
            }
        }

        private static void Serve(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            var body = request.HasEntityBody ? new StreamReader(request.InputStream).ReadToEnd() : string.Empty;
            Console.WriteLine($"{request.HttpMethod} {request.Url.PathAndQuery} {body}");
            if (path.StartsWith("/enm/sift/msgs/"))
            {
                var file = Path.Combine(_folder, Path.GetFileName(path));
                if (!File.Exists(file))
                {
                    Reply(context, 404, string.Empty);
                    return;
                }

                var content = file.EndsWith(".xml") ? Sign(File.ReadAllText(file)) : File.ReadAllText(file);
                context.Response.Headers["ETag"] = "\"" + Convert.ToBase64String(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(content))) + "\"";
                Reply(context, 200, request.HttpMethod == "HEAD" ? null : content);
            }
            else if (path.StartsWith("/cms/"))
            {
                var name = Path.GetFileName(path);
                var file = new[] { $"{name}-{request.QueryString["lang"]}-{request.QueryString["geo"]}.json", name + ".json" }
                    .Select(f => Path.Combine(_folder, f)).FirstOrDefault(File.Exists);
                Reply(context, file == null ? 404 : 200, file == null || request.HttpMethod == "HEAD" ? null : File.ReadAllText(file));
            }
            else if (path == "/upe/auth/registerDevice")
            {
                var json = JObject.Parse(body);
                var device = (string)json["identity"]?["anonDeviceId"];
                var registered = json["registration"]?["timeStamp"] != null && json["registration"]?["cnonce"] != null && !string.IsNullOrEmpty(device);
                if (registered)
                {
                    Devices[device] = true;
                }

                Reply(context, 200, new JObject { ["code"] = registered ? 200 : 400, ["message"] = registered ? "registered" : "bad registration" }.ToString());
            }
            else if (path == "/upe/recommendation/v1/campaigns")
            {
                var json = JObject.Parse(body);
                if (!Devices.ContainsKey((string)json["identity"]?["anonDeviceId"] ?? string.Empty))
                {
                    Reply(context, 401, string.Empty);
                    return;
                }

                var geo = (string)json["context"]?["GEO"] ?? (string)json["context"]?["geo"];
                var digest = JObject.Parse(File.ReadAllText(Path.Combine(_folder, "campaigns.json")));
                var results = new JArray(((JArray)digest["results"] ?? new JArray()).Where(c => c["geo"] == null
                    || c["geo"].Any(g => string.Equals((string)g, geo, StringComparison.OrdinalIgnoreCase))));
                digest["results"] = results;
                Reply(context, 200, digest.ToString());
            }
            else
            {
                Reply(context, 404, string.Empty);
            }
        }

        private static string Sign(string xml)
        {
            var pfx = Path.Combine(_folder, "signer.pfx");
            if (!File.Exists(pfx))
            {
                return xml;
            }

            var cert = new X509Certificate2(pfx, "test", X509KeyStorageFlags.Exportable);
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(xml);
            var signed = new SignedXml(doc) { SigningKey = cert.GetRSAPrivateKey() };
            var reference = new Reference(string.Empty);
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signed.AddReference(reference);
            signed.KeyInfo = new KeyInfo();
            signed.KeyInfo.AddClause(new KeyInfoX509Data(cert));
            signed.ComputeSignature();
            doc.DocumentElement.AppendChild(doc.ImportNode(signed.GetXml(), true));
            return doc.OuterXml;
        }

        private static void Reply(HttpListenerContext context, int status, string body)
        {
            context.Response.StatusCode = status;
            if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }

            context.Response.Close();
        }
    }
}
