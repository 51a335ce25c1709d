using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evritra.LdeApi.Core.Enums;
using Evritra.VantageService.Utilities.Contract;
using Newtonsoft.Json.Linq;
using NormeVik.Core.DataTypes;
using NormeVik.Entry;
using NormeVik.LdeApi.LdeApiManager;
using Xunit;

namespace Diagnostics.Tests
{
    [Collection("engine")]
    public class ScanTests
    {
        private const string Contract = "SystemManagement.HardwareScan.General";

        public ScanTests()
        {
            LdeApiManager.ServerInitMode = ServerInitMode.None;
        }

        private static Response Send(string command, string payload = "") =>
            RequestDispatcher.HandleRequest(new Request { Contract = Contract, Command = command, Payload = payload });

        private static string ScanOf(string testId, string group = "disk0", string module = "STORAGE", string moduleId = "1") =>
            new JObject
            {
                ["requests"] = new JArray(new JObject
                {
                    ["lang"] = "en", ["loopCount"] = 1, ["testGroup"] = 0, ["ModuleId"] = moduleId,
                    ["TestRequestList"] = new JArray(new JObject { ["groupId"] = group, ["id"] = testId, ["moduleName"] = module }),
                }),
                ["categories"] = new JArray(new JObject { ["id"] = moduleId, ["name"] = module }),
            }.ToString();

        private static JToken Tests(Response scan) => JObject.Parse(scan.Payload)["responses"][0]["groupResults"][0]["testResultList"];

        [Fact]
        public void AFailingModuleIsLeftOutAndTheOthersAreScanned()
        {
            var items = JObject.Parse(Send("Get-ItemsToScan", "{\"lang\":\"en\",\"testGroup\":0,\"modules\":[\"storage\",\"wireless\"]}").Payload);
            Assert.Equal(new[] { "STORAGE" }, items["categoryList"].Select(c => (string)c["name"]));

            var scan = Send("Do-Scan", ScanOf("1"));

            Assert.Equal("3", (string)JObject.Parse(scan.Payload)["finalResultCode"]);
            Assert.Equal(TestResultType.Fail, Tests(scan)[0]["result"].ToObject<TestResultType>());
        }

        [Fact]
        public void TheScanLogOfABatteryScanHoldsItsHealthAndTheLiveGroupResult()
        {
            var items = JObject.Parse(Send("Get-ItemsToScan", "{\"lang\":\"en\",\"testGroup\":0,\"modules\":[\"battery\"]}").Payload);
            var live = JObject.Parse(Send("Do-Scan", ScanOf("1", "battery0", "BATTERY", (string)items["categoryList"][0]["id"])).Payload)["responses"][0]["groupResults"][0];

            var log = JObject.Parse(Send("GetScanLog@3").Payload)["modulesResults"][0];

            Assert.Equal("75.00", (string)log["categoryInformation"]["groupList"][0]["complementaryInformation"]["BATTERY_HEALTH"]["capacity"]);
            var stored = log["response"]["groupResults"][0];
            Assert.Equal(((string)live["resultCode"], (string)live["resultDescription"]), ((string)stored["resultCode"], (string)stored["resultDescription"]));
        }

        [Fact]
        public void ACancelledScanReportsItsTestsCancelled()
        {
            Send("Get-ItemsToScan", "{\"lang\":\"en\",\"testGroup\":0,\"modules\":[\"storage\"]}");
            var scan = Task.Run(() => Send("Do-Scan", ScanOf("2")));
            Thread.Sleep(2500);

            Assert.Contains("\"isScanInProgress\":true", Send("Get-Status").Payload);
            Assert.Contains("\"cancelStatus\":\"OK\"", Send("Cancel-Scan").Payload);
            Assert.Equal("5", (string)JObject.Parse(scan.Result.Payload)["finalResultCode"]);
            Assert.Equal(TestResultType.Cancelled, Tests(scan.Result)[0]["result"].ToObject<TestResultType>());
        }
    }
}
