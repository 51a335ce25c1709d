// Plain stand-in for the account sign-in server (not rebuilt): it answers the form-encoded POSTs that
// 004 EvritraIdSSOProxy sends to <base>/authorizeclient/v1/..., on 127.0.0.1, from what the requests carry
// (aid, did, mtm, serialnumber, userid, name, ttl, value, info). Signatures are only required to be present:
// the signing salt is a placeholder, so they cannot be checked. Sessions, profiles and secrets live in memory
// for the life of the process. A UD session older than the UD lifetime answers status "6" (expired), an
// unknown one "4"; 004 then clears its credentials and asks for a new login.
// Run: mono SsoServerStandIn.exe <port> [UD lifetime in seconds]; 004 is pointed at it by the registry
// values HKLM\SOFTWARE\Evritra\LID_SSO BaseURL = http://127.0.0.1:<port>/ssoserver and CredMgrPrefix.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SsoServerStandIn
{
    public class SsoServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly TimeSpan udLifetime;
        private readonly string baseUrl;
        private readonly ConcurrentDictionary<string, DateTime> sessions = new ConcurrentDictionary<string, DateTime>();
        private readonly ConcurrentDictionary<string, JObject> profiles = new ConcurrentDictionary<string, JObject>();
        private readonly ConcurrentDictionary<string, (string Value, string Random, DateTime Expires)> secrets = new ConcurrentDictionary<string, (string, string, DateTime)>();

        public static void Main(string[] args)
        {
            var server = new SsoServer(int.Parse(args[0]), TimeSpan.FromSeconds(args.Length > 1 ? int.Parse(args[1]) : 3600));
            Console.WriteLine("SSO stand-in listening on " + server.BaseUrl);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        public SsoServer(int port, TimeSpan udLifetime)
        {
            this.udLifetime = udLifetime;
            baseUrl = $"http://127.0.0.1:{port}/ssoserver";
            listener.Prefixes.Add(baseUrl + "/");
            listener.Start();
            listener.BeginGetContext(OnContext, null);
        }

        public string BaseUrl => baseUrl;

        public void Dispose() => listener.Close();

        private void OnContext(IAsyncResult ar)
        {
            HttpListenerContext context;
            try { context = listener.EndGetContext(ar); listener.BeginGetContext(OnContext, null); }
            catch (Exception) { return; }

            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
            var form = body.Split('&').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                .GroupBy(p => p[0]).ToDictionary(g => g.Key, g => Uri.UnescapeDataString(g.First()[1]));
            var (code, reply) = Answer(context.Request.Url.AbsolutePath.Split('/').Last(), form);
            var bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
            context.Response.StatusCode = code;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private (int, JObject) Answer(string operation, Dictionary<string, string> form)
        {
            string Get(string key) => form.TryGetValue(key, out var v) ? v : null;
            if (string.IsNullOrEmpty(Get("sign")))
                return (400, Status("3", "sign missing"));

            string did = Get("did"), user = Get("userid"), session = did + "|" + user;
            switch (operation)
            {
                case "getDasessionByDeviceinfo":
                    if (string.IsNullOrEmpty(Get("mtm")) || string.IsNullOrEmpty(Get("serialnumber")))
                        return (400, Status("2", "mtm or serialnumber missing"));
                    return (200, Dasession(Hash(Get("mtm") + Get("serialnumber"))));
                case "getDasessionByDid":
                    return string.IsNullOrEmpty(did) ? (400, Status("2", "did missing")) : (200, Dasession(did));
                case "getUD":
                    if (string.IsNullOrEmpty(did) || string.IsNullOrEmpty(user))
                        return (400, Status("2", "did or userid missing"));
                    sessions[session] = DateTime.UtcNow;
                    return (200, Body(new JObject { ["ud"] = Token("ud", session) }));
                case "getUAD":
                    if (!sessions.TryGetValue(session, out var issued))
                        return (401, Status("4", "no session for this device and user"));
                    if (DateTime.UtcNow - issued > udLifetime)
                        return (401, Status("6", "UD token expired"));
                    sessions[session] = DateTime.UtcNow;
                    return (200, Body(new JObject { ["uad"] = Token("uad", session), ["ud"] = Token("ud", session) }));
                case "logout":
                    sessions.TryRemove(session, out _);
                    return (200, Status("0", "signed out"));
            }

            if (!sessions.ContainsKey(session))
                return (200, Error("401", "no session for this device and user"));
            switch (operation)
            {
                case "getUserProfile":
                    var profile = profiles.GetOrAdd(user, u => new JObject { ["userId"] = u });
                    return (200, profile);
                case "setUserProfile":
                case "setUserAddressProfile":
                case "setUserEmailProfile":
                case "setUserTelProfile":
                case "setUserAppdataProfile":
                    var section = operation.Substring("setUser".Length).Replace("Profile", "");
                    profiles.GetOrAdd(user, u => new JObject { ["userId"] = u })[section.Length == 0 ? "user" : section.ToLowerInvariant()] = JToken.Parse(Get("info"));
                    return (200, new JObject());
                case "generateUserSecret":
                case "setUserSecret":
                    if (string.IsNullOrEmpty(Get("name")) || !long.TryParse(Get("ttl"), out var ttl))
                        return (200, Error("400", "name or ttl missing"));
                    var secret = (Get("value") ?? Token("secret", session + Get("name")), Guid.NewGuid().ToString("N"), DateTime.UtcNow.AddSeconds(ttl));
                    secrets[user + "|" + Get("name")] = secret;
                    return (200, new JObject { ["value"] = secret.Item1, ["randomnumber"] = secret.Item2 });
                case "getUserSecret":
                    if (!secrets.TryGetValue(user + "|" + Get("name"), out var stored) || stored.Expires < DateTime.UtcNow)
                        return (200, Error("404", "no secret under this name"));
                    return (200, new JObject { ["value"] = stored.Value, ["randomnumber"] = stored.Random });
            }
            return (404, Status("1", "unknown operation " + operation));
        }

        private JObject Dasession(string did) => Body(new JObject
        {
            ["responseURL"] = baseUrl + "/login",
            ["sessionId"] = Guid.NewGuid().ToString("N"),
            ["dId"] = did
        });

        private static JObject Body(JObject body) => new JObject { ["status"] = "0", ["body"] = body };

        private static JObject Status(string status, string message) => new JObject { ["status"] = status, ["tipMsg"] = message };

        private static JObject Error(string code, string message) => new JObject { ["error"] = new JObject { ["code"] = code, ["message"] = message } };

        private static string Token(string kind, string seed) => kind + "-" + Hash(seed + Guid.NewGuid());

        private static string Hash(string s)
        {
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(s)).Take(12).Select(b => b.ToString("x2")));
        }
    }
}
