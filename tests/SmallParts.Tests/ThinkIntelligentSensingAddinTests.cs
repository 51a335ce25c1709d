using System;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SmallParts.Tests
{
    public class ThinkIntelligentSensingAddinTests
    {
        [Fact]
        public void EveryRequestIsAnswered404ThroughTheStart()
        {
            var dir = TestSigner.Sign(AppDomain.CurrentDomain.BaseDirectory);
            var eventName = "tis-test-" + Guid.NewGuid().ToString("N");
            var request = "{\\\"contract\\\":\\\"SystemManagement.IntelligentSensing\\\",\\\"command\\\":\\\"Get-Settings\\\",\\\"payload\\\":\\\"\\\"}";
            var info = new ProcessStartInfo("mono", $"\"{Path.Combine(dir, "AddinStart.exe")}\" ThinkIntelligentSensingPackageAddin "
                + $"\"{Path.Combine(dir, "ThinkIntelligentSensingPackageAddin.dll")}\" {eventName} {eventName}.mutex 60 \"{request}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (var start = Process.Start(info))
            {
                var lines = start.StandardOutput.ReadToEnd().Trim().Split('\n');
                Assert.True(start.WaitForExit(60000));
                var response = JObject.Parse(lines[lines.Length - 1]);
                Assert.Equal(404, (int)response["errorcode"]);
                Assert.Equal("SystemManagement.IntelligentSensing-Get-Settings is not supported", (string)response["errordesc"]);
            }
        }
    }
}
