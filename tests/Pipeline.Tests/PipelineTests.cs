using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GarneVel;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Pipeline.Tests
{
    public class PipelineTests
    {
        private static readonly string Dir = TestSigner.Sign(AppDomain.CurrentDomain.BaseDirectory);
        private static string Name() => "pipeline-test-" + Guid.NewGuid().ToString("N");
        private const string Metrics = "{\"contract\":\"SystemManagement.SEMetrics\",\"command\":\"Get-SEHeartBeatMetrics\",\"payload\":\"\"}";

        private static Process Start(string eventName, string request, int idleTimeout = 60, string start = "AddinStart.exe")
        {
            var args = $"\"{Path.Combine(Dir, start)}\" SEHeartBeatAddin \"{Path.Combine(Dir, "SEHeartBeatAddin.dll")}\" {eventName} {eventName}.mutex {idleTimeout}";
            var info = new ProcessStartInfo("mono", request == null ? args : $"{args} \"{request.Replace("\"", "\\\"")}\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            return Process.Start(info);
        }

        private static JObject Answer(Process start) => JObject.Parse(start.StandardOutput.ReadLine());

        [Fact]
        public void AnAddinCommandAnswersThroughTheStart()
        {
            // The service stand-in answers the feature addin 036 asks, from its data; one companion app is installed.
            const string package = @"Software\Evritra\StandIn\Packages\E046963F.EvritraSettingsforEnterprise_k1h2ywk1493x8";
            var data = Path.GetTempFileName();
            File.WriteAllText(data, "{\"Contracts\":{\"Vantage.SmartEngineColorManager\":{\"GetAbility\":{\"ability\":1},\"GetColorManagerState\":2}}}");
            Registry.CurrentUser.CreateSubKey(package).Dispose();
            var service = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(Dir, "VantageServiceStandIn.exe")}\" \"{data}\"") { UseShellExecute = false, RedirectStandardOutput = true });
            try
            {
                Assert.Equal("service stand-in ready", service.StandardOutput.ReadLine());
                using (var start = Start(Name(), Metrics))
                {
                    // The addin writes lines of its own; the start prints the response last.
                    var lines = start.StandardOutput.ReadToEnd().Trim().Split('\n');
                    var response = JObject.Parse(lines[lines.Length - 1]);
                    Assert.True(start.WaitForExit(60000));
                    Assert.Equal(0, (int)response["errorcode"]);
                    Assert.Equal("[{\"Key\":\"Features.HardwareSettings.Display.Colormanagement.Xrite\",\"Value\":\"AdobeRGB\",\"Source\":\"SE\"}]",
                        JObject.Parse((string)response["payload"])["settingList"].ToString(Formatting.None));
                    Assert.Equal(0, start.ExitCode);
                }
            }
            finally
            {
                service.Kill();
                Registry.CurrentUser.DeleteSubKeyTree(package, false);
                File.Delete(data);
            }
        }

        [Fact]
        public void TheHostRefusesAnUnsignedStart()
        {
            // The signed start without its signature: the optional header's security directory cleared.
            var bytes = File.ReadAllBytes(Path.Combine(Dir, "AddinStart.exe"));
            Array.Clear(bytes, BitConverter.ToInt32(bytes, 0x3c) + 152, 8);
            File.WriteAllBytes(Path.Combine(Dir, "UnsignedStart.exe"), bytes);
            using (var start = Start(Name(), Metrics, start: "UnsignedStart.exe"))
            {
                var response = Answer(start);
                Assert.True(start.WaitForExit(60000));
                Assert.Equal(1722, (int)response["errorcode"]);
            }
        }

        [Fact]
        public void RefusesAnotherCallerAndAnswersAnUnknownOrMalformedRequestWithAnError()
        {
            var eventName = Name();
            using (var start = Start(eventName, null))
            {
                try
                {
                    // This test's process did not start the host: 403, as 008's dispatcher says.
                    var refused = JObject.Parse(SendFromHere(eventName, Metrics));
                    Assert.Equal(403, (int)refused["errorcode"]);

                    start.StandardInput.WriteLine("{\"contract\":\"No.Such\",\"command\":\"Get-Nothing\",\"payload\":\"\"}");
                    Assert.Equal(404, (int)Answer(start)["errorcode"]);
                    start.StandardInput.WriteLine("{\"command\":\"Get-SEHeartBeatMetrics\"}");
                    var malformed = Answer(start);
                    Assert.NotEqual(0, (int)malformed["errorcode"]);
                    Assert.False(string.IsNullOrEmpty((string)malformed["errordesc"]));
                    start.StandardInput.WriteLine("not json");
                    Assert.NotEqual(0, (int)Answer(start)["errorcode"]);
                }
                finally
                {
                    start.StandardInput.Close();
                    start.WaitForExit(60000);
                }
            }
        }

        [Fact]
        public void ARequestLongerThanTheIdleTimeoutIsAnsweredAndTheHostThenEnds()
        {
            // Get-SEHeartBeatMetrics takes about 12 s, the idle timeout is 3 s; standard input stays open,
            // so only the idle timeout can end the start.
            using (var start = Start(Name(), null, 3))
            {
                start.StandardInput.WriteLine(Metrics);
                Assert.True(start.WaitForExit(60000));
                var lines = start.StandardOutput.ReadToEnd().Trim().Split('\n');
                Assert.Equal(0, (int)JObject.Parse(lines[lines.Length - 1])["errorcode"]);
            }
        }

        // The host's endpoint appears once the start has run it: try until it answers.
        private static string SendFromHere(string endpoint, string request)
        {
            for (var attempt = 0; ; attempt++)
            {
                var response = new RpcClient(endpoint).MakeRequest(request);
                if (response != RpcClient.ServerUnavailable || attempt >= 60)
                {
                    return response;
                }
                Thread.Sleep(500);
            }
        }
    }
}
