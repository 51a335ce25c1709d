// Plain stand-in for the smart-lock cloud service (not rebuilt) that 019 calls through RestSharp, on 127.0.0.1,
// answering from what the requests carry:
//   POST v1/otp-request  {email, serialNumber, machineTypeModel} -> 200 and prints the one-time code it would
//        mail (derived from email and serial number); 401 {errorId} for an email without '@'.
//   POST v1/session-hook {otp, email, ...} -> 200 {token, type:"Bearer"} for the right code, else 401 {errorId}.
//   GET  v2/agent-installers/download?isEusaAccepted=true&... (Bearer token) -> a zip holding an .msi, with the
//        header Digest: SHA-256=<Base64 of the zip's SHA-256> and Content-Disposition; started with
//        --wrong-digest the digest does not match the body.
//   GET  v1/device (Bearer token) -> {id, status:"active"}.
// A call without a token the stand-in issued answers 401. Tokens live in memory for the life of the process.
// Run: mono SmartLockCloudStandIn.exe <port> [--wrong-digest]; 019 is pointed at http://127.0.0.1:<port>/api/
// by its addin setting ProductionServerUrl (README "Addin jobs").
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace SmartLockCloudStandIn
{
    public class SmartLockCloud : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly ConcurrentDictionary<string, string> tokens = new ConcurrentDictionary<string, string>();

        public static void Main(string[] args)
        {
            var cloud = new SmartLockCloud(int.Parse(args[0]), args.Contains("--wrong-digest"));
            Console.WriteLine("Smart-lock cloud stand-in listening on " + cloud.BaseUrl);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        public SmartLockCloud(int port, bool wrongDigest)
        {
            WrongDigest = wrongDigest;
            BaseUrl = $"http://127.0.0.1:{port}/api/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            listener.BeginGetContext(OnContext, null);
        }

        public string BaseUrl { get; }

        public bool WrongDigest { get; set; }

        public void Dispose() => listener.Close();

        public static string Otp(string email, string serialNumber) =>
            (BitConverter.ToUInt32(Sha256(Encoding.UTF8.GetBytes(email + "|" + serialNumber)), 0) % 1000000).ToString("D6");

        private void OnContext(IAsyncResult ar)
        {
            HttpListenerContext context;
            try { context = listener.EndGetContext(ar); listener.BeginGetContext(OnContext, null); }
            catch (Exception) { return; }

            var request = context.Request;
            var response = context.Response;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            string path = request.Url.AbsolutePath.Substring("/api/".Length);
            string auth = request.Headers["Authorization"] ?? string.Empty;
            bool signedIn = auth.StartsWith("Bearer ") && tokens.ContainsKey(auth.Substring(7));
            byte[] reply;
            try
            {
                reply = Answer(path, body.Length > 0 ? JObject.Parse(body) : new JObject(), request.QueryString["isEusaAccepted"], signedIn, auth, response);
            }
            catch (Exception e)
            {
                response.StatusCode = 400;
                reply = Json(new JObject { ["errorId"] = "BAD_REQUEST", ["message"] = e.Message });
            }
            response.OutputStream.Write(reply, 0, reply.Length);
            response.Close();
        }

        private byte[] Answer(string path, JObject json, string eusaAccepted, bool signedIn, string auth, HttpListenerResponse response)
        {
            string email = (string)json["email"], serial = (string)json["serialNumber"];
            switch (path)
            {
                case "v1/otp-request":
                    if (email?.Contains("@") != true)
                        return Error(response, 401, "INVALID_EMAIL");
                    Console.WriteLine($"one-time code for {email}: {Otp(email, serial)}");
                    return new byte[0];
                case "v1/session-hook":
                    if ((string)json["otp"] != Otp(email, serial))
                        return Error(response, 401, "INVALID_OTP");
                    string token = Guid.NewGuid().ToString("N");
                    tokens[token] = (string)json["machineTypeModel"] + "-" + serial;
                    return Json(new JObject { ["token"] = token, ["type"] = "Bearer" });
            }
            if (!signedIn)
                return Error(response, 401, "UNAUTHORIZED");
            switch (path)
            {
                case "v1/device":
                    return Json(new JObject { ["id"] = tokens[auth.Substring(7)], ["status"] = "active" });
                case "v2/agent-installers/download":
                    if (eusaAccepted != "true")
                        return Error(response, 403, "EUSA_NOT_ACCEPTED");
                    byte[] zip = InstallerZip();
                    byte[] digested = WrongDigest ? zip.Reverse().ToArray() : zip;
                    response.AddHeader("Digest", "SHA-256=" + Convert.ToBase64String(Sha256(digested)));
                    response.AddHeader("Content-Disposition", "attachment; filename=\"AbsoluteAgent.zip\"");
                    response.ContentType = "application/zip";
                    return zip;
            }
            return Error(response, 404, "NOT_FOUND");
        }

        private static byte[] InstallerZip()
        {
            using (var stream = new MemoryStream())
            {
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                using (var entry = new StreamWriter(zip.CreateEntry("AbsoluteAgent/AbsoluteAgent.msi").Open()))
                    entry.Write("stand-in agent installer (not a Windows Installer package)");
                return stream.ToArray();
            }
        }

        private static byte[] Error(HttpListenerResponse response, int status, string errorId)
        {
            response.StatusCode = status;
            return Json(new JObject { ["errorId"] = errorId });
        }

        private static byte[] Json(JObject json) => Encoding.UTF8.GetBytes(json.ToString(Newtonsoft.Json.Formatting.None));

        private static byte[] Sha256(byte[] data)
        {
            using (var sha = SHA256.Create())
                return sha.ComputeHash(data);
        }
    }
}
