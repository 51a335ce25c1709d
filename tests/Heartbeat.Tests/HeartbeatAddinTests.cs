using System;
using System.IO;
using System.Linq;
using System.Threading;
using DeviceSettingsHeartbeatAddin;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.LogUtil;
using GarneVel;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Heartbeat.Tests
{
    // One class: the runs share the addin's registry keys and statics.
    public class HeartbeatAddinTests
    {
        private const string ServiceEndpoint = "8EEFA2E8-D033-4A08-A484-139C0B09371D";
        private const string UserTags = @"SOFTWARE\Evritra\VantageService\UserTags";
        private const string Tag = "System.Profile.FileAssistant";
        private const string TagContract = "DeviceSettingsHeartbeat.FileAssistantTag";
        private const string AddinData = @"SOFTWARE\Evritra\VantageService\AddinData\DeviceSettingsHeartbeatAddin";
        private readonly AddinEntry _addin = new AddinEntry();

        private Response Send(string contract, string command, string payload = "") =>
            _addin.HandleContract(null, new Request { Contract = contract, Command = command, Payload = payload });

        private Response Event(string name, string payload, string filterResult = "true")
        {
            var server = ServeService(filterResult);
            try
            {
                return Send("GarneVel.EventHub", name, payload);
            }
            finally
            {
                server.Stop();
            }
        }

        private static object TagValue()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(UserTags))
            {
                return key?.GetValue(Tag);
            }
        }

        private static void ForgetLastRun(string valueName)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(AddinData))
            {
                key.DeleteValue(valueName, false);
            }
        }

        // The service endpoint: the device filter answers filterResult, any other contract 404. Others serve it too: wait.
        private static RpcServer ServeService(string filterResult = "true")
        {
            var server = new RpcServer(ServiceEndpoint);
            for (int i = 0; !server.Start(Answer); i++)
            {
                Assert.True(i < 300, "the service endpoint is served by another process");
                Thread.Sleep(200);
            }
            return server;

            bool Answer(string request, out string response, uint callerPid)
            {
                var isFilter = (string)JObject.Parse(request)["contract"] == "Utilities.DeviceFilter";
                response = isFilter
                    ? new Response { Payload = new JObject(new JProperty("result", filterResult)).ToString() }.ToJson()
                    : new Response { ErrorCode = 404 }.ToJson();
                return true;
            }
        }

        [Fact]
        public void EnableSetsTheTagAndDeleteRemovesIt()
        {
            Assert.Equal(0, Send(TagContract, "Enable-FileAssistantTag").ErrorCode);
            Assert.Equal("true", TagValue());

            Assert.Equal(0, Send(TagContract, "Delete-FileAssistantTag").ErrorCode);
            Assert.Null(TagValue());
            Assert.NotEqual(0, Send(TagContract, "Delete-FileAssistantTag").ErrorCode);
        }

        [Theory]
        [InlineData("false", null)]
        [InlineData("true", "true")]
        public void SessionRunKeepsTheTagInLineWithTheDeviceFilter(string filterResult, string tagAfter)
        {
            Send(TagContract, "Enable-FileAssistantTag");
            Assert.Equal(0, Event("SessionChange", "{\"trigger\":0}", filterResult).ErrorCode);
            Assert.Equal(tagAfter, TagValue());
        }

        [Fact]
        public void SessionRunWritesWhichSettingsPagesHaveContent()
        {
            ForgetLastRun("LastMenuUpdateTime");

            Assert.Equal(0, Event("SessionChange", "{\"trigger\":0}").ErrorCode);

            using (var rainbow = Registry.CurrentUser.OpenSubKey(@"Software\Evritra\VantageService\Routes\Capability\rainbow"))
            {
                var pages = new[] { "Power", "Audio", "DisplayCamera", "InputAccessories", "Gestures", "Widgets", "PrivacyProtection", "AdvancedDeviceSettings" };
                Assert.All(pages, page => Assert.Contains((string)rainbow.GetValue(page), new[] { "0", "1" }));
                Assert.Equal("1", rainbow.GetValue("DisplayCamera"));
            }
            using (var data = Registry.CurrentUser.OpenSubKey(AddinData))
            {
                var seconds = (long)data.GetValue("LastMenuUpdateTime");
                Assert.Equal(DateTime.UtcNow.Date, DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime.Date);
            }
        }

        [Fact]
        public void SchedulerRunWithConsentSendsTheSettingsList()
        {
            Logger.Setup("Heartbeat.Tests-" + Guid.NewGuid().ToString("N"));
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\Evritra\Metrics", "com.evritra.companion", "1");
            ForgetLastRun("LastHeartbeatTimeEx");
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SmartSenseRpcClient.settings"),
                "Capacity 1\nCapability 0xfff\nApproachEnabled 1\nEnabledYogaMode 5\nApproach_WeakDevice_BatterySaver_Supported 1\nApproach_WeakDevice_BatterySaver 1\n");

            Assert.Equal(0, Event("SchedulerEvent", "{\"taskName\":\"DeviceSettingsHeartbeat\"}").ErrorCode);

            // The run sends from a task of its own: wait for the telemetry stand-in's log line.
            string line = null;
            for (int i = 0; i < 100 && line == null; i++)
            {
                Thread.Sleep(200);
                line = File.Exists(Logger.LogFile) ? File.ReadLines(Logger.LogFile).FirstOrDefault(l => l.Contains(" settings_states_info: ")) : null;
            }
            Assert.NotNull(line);
            var data = (string)JObject.Parse(line.Substring(line.IndexOf('{')))["data"];
            var settings = JObject.Parse(data)["settings_list"].ToDictionary(s => (string)s["name"], s => (string)s["value"]);
            Assert.Equal("Enable", settings["HeartBeatAddin"]);
            Assert.All(settings.Keys.Where(k => k != "HeartBeatAddin"), k => Assert.StartsWith("Features.", k));
            Assert.Equal(new[] { "On", "Clamshell Tent ", "On" }, new[] { settings["Features.HardwareSettings.SmartSettings.IntelligentSecurity.ZeroTouchLogin"],
                settings["Features.HardwareSettings.SmartSettings.IntelligentMedia.YogaMode"],
                settings["Features.HardwareSettings.SmartSettings.IntelligentMedia.LoginWithBatterySaver"] });
        }
    }
}
