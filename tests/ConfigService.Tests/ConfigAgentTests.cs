using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Evritra.VantageService.Utilities;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ConfigService.Tests
{
    // The tests sign with a test publisher certificate whose root they trust for their own run only.
    [Collection("config agent")]
    public class ConfigAgentTests : IDisposable
    {
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string Data = Path.Combine(Bin, "data");
        private readonly X509Certificate2 _root = new X509Certificate2(Path.Combine(Data, "root.pem"));
        private readonly X509Certificate2 _signer = new X509Certificate2(Path.Combine(Data, "leaf.pfx"), "test", X509KeyStorageFlags.Exportable);
        private readonly string _addins = VantageConfigUtil.AddinRootFolder;
        private readonly string _cache = Path.Combine(VantageConfigUtil.ConfigurationRoot, "SystemData", "ConfigService", "ConfigCache.json");

        public ConfigAgentTests()
        {
            Trust(true);
            Clean();
        }

        public void Dispose()
        {
            Clean();
            Trust(false);
        }

        private void Trust(bool add)
        {
            using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                if (add) store.Add(_root); else store.Remove(_root);
            }
        }

        [Fact]
        public void InitReportsTheValidAddinsAndDropsOnesWithABadSignature()
        {
            // The embedded config subscribes SEHeartBeatAddin, GenericMessagingAddin and MultimediaAddin.
            LayOutAddin("SEHeartBeatAddin", signManifest: true, "addin-signed.dll");
            LayOutAddin("GenericMessagingAddin", signManifest: false, "addin-signed.dll");
            LayOutAddin("MultimediaAddin", signManifest: true, "addin-unsigned.dll");

            var messages = RunAgent("/init");

            Assert.NotNull(messages[0]["cloudConfig"]);
            Assert.Equal(new[] { "SEHeartBeatAddin" }, messages.Select(m => (string)m["addin"]).Where(a => a != null));
            Assert.Equal("FIN", (string)messages.Last()["fin"]);
            // An untrusted manifest removes the addin; a package with an untrusted file is blocked and kept.
            Assert.False(Directory.Exists(Path.Combine(_addins, "GenericMessagingAddin")));
            Assert.True(Directory.Exists(Path.Combine(_addins, "MultimediaAddin", "1.0.0.0")));
        }

        [Fact]
        public void UpdateInstallsANewerAddinFromTheServer()
        {
            LayOutAddin("SEHeartBeatAddin", signManifest: true, "addin-signed.dll");

            var messages = RunServed("/update");

            Assert.StartsWith("SEHeartBeatAddin-", (string)messages.Single(m => m["addin"] != null)["addin"]);
            Assert.Equal(new[] { "SEHeartBeatAddin" }, messages.Single(m => m["applicableAddins"] != null)["applicableAddins"].ToObject<string[]>());
            Assert.True(File.Exists(Path.Combine(_addins, "SEHeartBeatAddin", "2.0.0.0", "SEHeartBeatAddin.dll")));
            Assert.True(File.Exists(Path.Combine(_addins, "SEHeartBeatAddin", "AddinManifest_.xml")));
        }

        [Fact]
        public void UpdateStillInstallsWhenTheChoiceCacheHoldsNull()
        {
            LayOutAddin("SEHeartBeatAddin", signManifest: true, "addin-signed.dll");
            var folder = Path.Combine(VantageConfigUtil.ConfigurationRoot, "SystemData", "ConfigService");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "GarneVel.ChoiceCache.json"), "null");

            RunServed("/update");

            Assert.True(File.Exists(Path.Combine(_addins, "SEHeartBeatAddin", "2.0.0.0", "SEHeartBeatAddin.dll")));
        }

        [Fact]
        public void AVersionBlockedAtInitIsNotInstalledByUpdate()
        {
            const string remap = @",""addin-host-remap"":{""X86"":{""SEHeartBeatAddin"":{""minVer"":""2.0.0.0"",""maxVer"":""3.0.0.0""}}}";
            LayOutAddin("SEHeartBeatAddin", signManifest: true, "addin-unsigned.dll", "2.0.0.0");
            RunServed("/init", remap);
            var blocked = JObject.Parse((string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Evritra\VantageService", "BlockedAddins", "{}"));
            Directory.Delete(Path.Combine(_addins, "SEHeartBeatAddin"), true);
            LayOutAddin("SEHeartBeatAddin", signManifest: true, "addin-signed.dll");

            var messages = RunServed("/update", remap);

            Assert.Equal(new[] { "2.0.0.0" }, blocked["seheartbeataddin"]?.ToObject<string[]>());
            Assert.DoesNotContain(messages, m => m["addin"] != null);
            Assert.False(Directory.Exists(Path.Combine(_addins, "SEHeartBeatAddin", "2.0.0.0")));
        }

        // A signed config offering SEHeartBeatAddin 2.0.0.0 from the download server stand-in.
        private List<JObject> RunServed(string action, string settings = "")
        {
            var served = Path.Combine(Path.GetTempPath(), "served-" + Guid.NewGuid().ToString("N"));
            var port = FreePort();
            var package = Path.Combine(served, "enm", "vantage30", "packages", "Addins", "SEHeartBeatAddin", "2.0.0.0");
            Directory.CreateDirectory(package);
            File.Copy(Path.Combine(Data, "SEHeartBeatAddin.2.0.0.0.cab"), Path.Combine(package, "SEHeartBeatAddin.2.0.0.0.cab"));
            File.WriteAllText(Path.Combine(package, "AddinManifest.xml"), Sign(Manifest("SEHeartBeatAddin", "2.0.0.0")));
            var config = $@"<VantageConfig>
  <SupportedApps><SupportedApp id=""GarneVel"" /></SupportedApps>
  <Subscriptions><Subscription associatedApp=""GarneVel""><Addins>
    <Addin name=""SEHeartBeatAddin"" version=""2.0.0.0"" file=""SEHeartBeatAddin.2.0.0.0.cab"" fromSecondaryServer=""true""
           hash=""{Hash(Path.Combine(package, "SEHeartBeatAddin.2.0.0.0.cab"))}"" manifestHash=""{Hash(Path.Combine(package, "AddinManifest.xml"))}"" />
  </Addins></Subscription></Subscriptions>
  <Settings><Setting key=""VantageServiceSettings""><Value>{{""ota"":{{""secondary-server-url"":""http://127.0.0.1:{port}/""}}{settings}}}</Value></Setting></Settings>
</VantageConfig>";
            Directory.CreateDirectory(Path.GetDirectoryName(_cache));
            File.WriteAllText(_cache, new JObject { ["Cache"] = Sign(config) }.ToString());

            using (new DownloadServerStandIn.DownloadServer(port, served))
            {
                var messages = RunAgent(action);
                Directory.Delete(served, true);
                return messages;
            }
        }

        private List<JObject> RunAgent(string action)
        {
            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(Bin, "ConfigServiceStart.exe")}\" {action}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Bin,
            };
            // The agent's paths are written with backslashes (README, Build and test).
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(start))
            {
                var lines = process.StandardOutput.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                Assert.True(process.WaitForExit(120000));
                return lines.Select(JObject.Parse).ToList();
            }
        }

        private void LayOutAddin(string name, bool signManifest, string dll, string version = "1.0.0.0")
        {
            var folder = Path.Combine(_addins, name, version);
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(Data, dll), Path.Combine(folder, name + ".dll"), true);
            var manifest = Manifest(name, version);
            File.WriteAllText(Path.Combine(_addins, name, "AddinManifest.xml"), signManifest ? Sign(manifest) : manifest);
        }

        private static string Manifest(string name, string version) => $@"<Addin name=""{name}"" version=""{version}"" file=""{name}.{version}.cab"" runAs=""user"" />";

        private string Sign(string xml)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(xml);
            var signed = new SignedXml(doc) { SigningKey = _signer.PrivateKey };
            var reference = new Reference("");
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signed.AddReference(reference);
            signed.KeyInfo = new KeyInfo();
            signed.KeyInfo.AddClause(new KeyInfoX509Data(_signer));
            signed.ComputeSignature();
            doc.DocumentElement.AppendChild(doc.ImportNode(signed.GetXml(), true));
            return doc.OuterXml;
        }

        private static string Hash(string file)
        {
            using (var sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(File.ReadAllBytes(file))).Replace("-", "");
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private void Clean()
        {
            foreach (var name in new[] { "SEHeartBeatAddin", "GenericMessagingAddin", "MultimediaAddin" })
            {
                if (Directory.Exists(Path.Combine(_addins, name)))
                    Directory.Delete(Path.Combine(_addins, name), true);
            }
            foreach (var folder in new[] { "ConfigService", "Update" })
            {
                var path = Path.Combine(VantageConfigUtil.ConfigurationRoot, "SystemData", folder);
                if (Directory.Exists(path))
                    Directory.Delete(path, true);
            }
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Evritra\VantageService", true))
                key?.DeleteValue("BlockedAddins", false);
        }
    }
}
