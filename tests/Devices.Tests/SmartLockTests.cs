using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using AdysTech.CredentialManager;
using DraveNix.Entry;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.EventHub.EventArgs;
using GarneVel;
using Newtonsoft.Json.Linq;
using SmartLockCloudStandIn;
using Xunit;

namespace Devices.Tests
{
    // 019 against the smart-lock cloud stand-in; the service endpoint is served here to collect the
    // status events DoInstall fires. The addin's
    // data folder and credentials are the machine's, so test processes take turns (a lock on a shared file).
    public class SmartLockTests : IDisposable
    {
        private static readonly SmartLockCloud Cloud = new SmartLockCloud(new Random().Next(30000, 40000), false);
        private readonly List<string> events = new List<string>();
        private readonly RpcServer service = new RpcServer("8EEFA2E8-D033-4A08-A484-139C0B09371D");
        private readonly FileStream turn = new FileStream(Path.Combine(Path.GetTempPath(), "DraveNix.tests.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);

        public SmartLockTests()
        {
            while (!TryLock())
                Thread.Sleep(200);
            AddinSetting.LocalMachine.Write("ProductionServerUrl", Cloud.BaseUrl);
            // Heartbeat.Tests serves the same endpoint for a few seconds at a time: wait for it.
            for (int i = 0; !service.Start(OnServiceRequest); i++)
            {
                Assert.True(i < 300, "the service endpoint is served by another process");
                System.Threading.Thread.Sleep(200);
            }
        }

        public void Dispose()
        {
            service.Stop();
            CredentialManager.RemoveCredentials("SmartLockAddinEmail");
            CredentialManager.RemoveCredentials("SmartLockAddinToken");
            turn.Dispose();
        }

        private bool TryLock()
        {
            try { turn.Lock(0, 1); return true; }
            catch (IOException) { return false; }
        }

        private bool OnServiceRequest(string request, out string response, uint callerPid)
        {
            var req = Request.FromJson(request);
            var e = req.Command == "FireCustomEvent" ? Event.FromJson(req.Payload) : null;
            if (e?.Name == "EvritraSmartLock_NotificationEvent")
                lock (events) events.Add(e.EventArgs);
            response = new Response().ToJson();
            return true;
        }

        private static JObject Send(string command, string payload = "") =>
            JObject.Parse(RequestDispatcher.HandleRequest(new Request { Contract = "SystemManagement.SmartLock", Command = command, Payload = payload }).Payload);

        private static string Hook(string otp) =>
            "{\"otp\":\"" + otp + "\",\"email\":\"ann@example.org\",\"serialNumber\":\"SN1\",\"machineTypeModel\":\"MTM1\"}";

        [Fact]
        public void TheOneTimeCodeSignsTheDeviceIn()
        {
            Assert.Equal("200", (string)Send("Send-Otp", "{\"email\":\"ann@example.org\",\"serialNumber\":\"SN1\",\"machineTypeModel\":\"MTM1\"}")["httpStatus"]);
            var refused = Send("Send-SessionHook", Hook("bad"));
            Assert.Equal("401", (string)refused["httpStatus"]);
            Assert.Equal("INVALID_OTP", (string)refused["errorId"]);

            Assert.Equal("200", (string)Send("Send-SessionHook", Hook(SmartLockCloud.Otp("ann@example.org", "SN1")))["httpStatus"]);
            var status = Send("Get-Status");
            Assert.Equal("TokenSaved", (string)status["state"]);
            Assert.Equal("ann@example.org", (string)status["email"]);
        }

        [Theory]
        [InlineData(true, new[] { "NotFinished", "Downloading", "DownloadFailed" })]
        [InlineData(false, new[] { "NotFinished", "Downloading", "Downloaded", "Installing", "InstallFailed" })]
        public void TheInstallerIsTakenOnlyWhenItsDigestMatches(bool wrongDigest, string[] fired)
        {
            Send("Send-SessionHook", Hook(SmartLockCloud.Otp("ann@example.org", "SN1")));
            Cloud.WrongDigest = wrongDigest;
            lock (events) events.Clear();

            // A digest that matches lets the unsigned stand-in installer through to the signature check, which refuses it.
            Assert.Equal(fired[fired.Length - 1], (string)Send("Do-Install")["state"]);
            Assert.Equal(fired, events);
        }
    }
}
