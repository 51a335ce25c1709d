using System;
using System.IO;
using System.Linq;
using DraveNix;
using System.Threading;
using AdysTech.CredentialManager;
using DraveNix.Entry;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.Contract;
using Newtonsoft.Json.Linq;
using SmartLockCloudStandIn;
using Xunit;

namespace Devices.Tests
{
    // The addin's data folder and credentials are the machine's: test processes take turns.
    public class SmartLockTests : IDisposable
    {
        private static readonly SmartLockCloud Cloud = new SmartLockCloud(new Random().Next(30000, 40000), true);
        private readonly FileStream turn = new FileStream(Path.Combine(Path.GetTempPath(), "DraveNix.tests.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);

        public SmartLockTests()
        {
            while (!TryLock())
                Thread.Sleep(200);
            AddinSetting.LocalMachine.Write("ProductionServerUrl", Cloud.BaseUrl);
        }

        public void Dispose()
        {
            CredentialManager.RemoveCredentials("SmartLockAddinEmail");
            CredentialManager.RemoveCredentials("SmartLockAddinToken");
            turn.Dispose();
        }

        private bool TryLock()
        {
            try { turn.Lock(0, 1); return true; }
            catch (IOException) { return false; }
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

        [Fact]
        public void AnInstallerWhoseDigestDoesNotMatchIsNotTaken()
        {
            Send("Send-SessionHook", Hook(SmartLockCloud.Otp("ann@example.org", "SN1")));
            Assert.Equal("DownloadFailed", (string)Send("Do-Install")["state"]);

            // The package did arrive: it was refused for its digest, so it is left unpacked.
            var downloaded = new DirectoryInfo(AddinConstants.Get.AddinDataFolder)
                .GetFiles(AddinConstants.Get.AgentInstallerTempName, SearchOption.AllDirectories).OrderBy(f => f.LastWriteTimeUtc).Last();
            Assert.True(downloaded.Length > 0);
            downloaded.Directory.Delete(true);
        }
    }
}
