using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using GarneVel.Utilities;
using GarneVel;
using GarneVel.Dependency;
using GarneVel.Features.Metrics.MetricEventCreator;
using GarneVel.Features.Metrics.Utilities;
using GarneVel.InjectionObject.Components.RpcClients;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DesktopApp.Tests
{
    [Collection("DesktopApp")]
    public class HostObjectTests
    {
        // bin/<configuration>/net48 of this test, and the same folders of the other parts.
        private static readonly string Build = Path.Combine("bin", new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name, "net48");
        private static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));

        [Fact]
        public void TheWebAppsRpcClientReachesTheMultimediaAddin()
        {
            using (new AddinService("<RPC_SECRET_KEY>", "MultimediaAddin", "044_MultimediaAddin"))
            {
                string result = null, error = null;
                var done = new ManualResetEventSlim();
                new VantageRpcClientWrapper().MakeRequestAsync(
                    "{\"contract\":\"SystemManagement.Audio\",\"command\":\"Get-Capability\",\"payload\":\"\"}",
                    new Action<string>(r => { result = r; done.Set(); }),
                    new Action<string>(e => { error = e; done.Set(); }),
                    null);

                Assert.True(done.Wait(60000));
                Assert.Null(error);
                var response = JObject.Parse(result);
                Assert.Equal(0, (int)response["errorcode"]);
                Assert.Contains("MicrophoneFeatureSupported", (string)response["payload"]);
            }
        }

        // The missing service's part: its endpoint's requests go to one addin run by the start.
        private sealed class AddinService : IDisposable
        {
            private static readonly string Start = TestSigner.Sign(Path.Combine(Root, "examples/AddinStart", Build));
            private readonly Process _start;
            private readonly RpcServer _server;

            public AddinService(string endpoint, string addin, string folder)
            {
                var name = "desktop-test-" + Guid.NewGuid().ToString("N");
                _start = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(Start, "AddinStart.exe")}\" {addin} \"{Path.Combine(Root, folder, Build, addin + ".dll")}\" {name} {name}.mutex 60")
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                });
                _server = new RpcServer(endpoint);
                Assert.True(_server.Start(Forward));
            }

            public void Dispose()
            {
                _server.Stop();
                _start.StandardInput.Close();
                // The start ends shortly after its input ends; one that does not is ended here, and fails the test.
                var ended = _start.WaitForExit(10000);
                if (!ended)
                    _start.Kill();
                _start.Dispose();
                Assert.True(ended, "The start did not end after its input ended.");
            }

            private bool Forward(string request, out string response, uint caller)
            {
                _start.StandardInput.WriteLine(request);
                while (!(response = _start.StandardOutput.ReadLine()).StartsWith("{\"type\""))
                {
                }

                return true;
            }
        }

        [Theory]
        [InlineData(true, 200)]
        [InlineData(false, -1)]
        public async System.Threading.Tasks.Task AMetricEventIsPostedToTheMetricsEndpointOnlyWithInternetConsent(bool consent, int status)
        {
            // The metric pack needs WinRT (not here); the event a creator builds is posted as it stands.
            var metric = ContractPerformanceMetricsCreator.CreateEvent("{\"contract\":\"SystemManagement.Audio\",\"command\":\"Get-Capability\"}", 40, null, null);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using (var endpoint = new HttpListener())
            {
                endpoint.Prefixes.Add($"http://127.0.0.1:{port}/");
                endpoint.Start();
                var received = endpoint.GetContextAsync();
                CtaTagDetector.UserAgreeInternet = consent;
                try
                {
                    var post = new WebRequestAgent().PostAsync(new Uri($"http://127.0.0.1:{port}/PCJson"), new StringContent(metric.ToJson()), CancellationToken.None);
                    if (consent)
                    {
                        var context = await received;
                        using (var reader = new StreamReader(context.Request.InputStream))
                        {
                            Assert.Contains("ContractPerformance", reader.ReadToEnd());
                        }

                        context.Response.StatusCode = 200;
                        context.Response.Close();
                    }

                    Assert.Equal(status, (await post).Item2);
                    Assert.Equal(consent, received.IsCompleted);
                }
                finally
                {
                    CtaTagDetector.UserAgreeInternet = true;
                }
            }
        }

        [Theory]
        [InlineData("{\"errorcode\":0,\"performance\":{\"addin\":\"12\",\"service\":\"30\"}}", null)]
        [InlineData("{\"errorcode\":404,\"errordesc\":\"not supported\",\"performance\":{\"service\":\"30\"}}", 404)]
        [InlineData("{\"errorcode\":0,\"performance\":{\"service\":\"2500\"}}", 0)]
        [InlineData(null, -999)]
        public void OnlyFailedOrSlowContractCallsAreReported(string response, int? reportedErrorCode)
        {
            var metric = ContractPerformanceMetricsCreator.CreateEvent("{\"contract\":\"SystemManagement.Audio\",\"command\":\"Get-Capability\"}", 40, response, null);

            Assert.Equal(reportedErrorCode, metric == null ? (int?)null : (int)JObject.FromObject(metric.EventData)["ErrorCode"]);
        }

        [Theory]
        [InlineData(true, true, "EveryThingFine")]
        [InlineData(true, false, "WebView2RuntimeNotReady")]
        [InlineData(false, false, "VantageSvcNotReady|WebView2RuntimeNotReady")]
        public void TheDependencyCheckNamesWhatIsMissing(bool service, bool webView2, string expected)
        {
            var status = new DependencyAgent.DependencyStatus { IsVantageSvcReady = service, IsWebView2RuntimeReady = webView2, IsRootCertReady = true };

            Assert.Equal(expected, status.GetString());
        }
    }
}
