using System;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.EventHub.EventArgs;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Core.Tests
{
    public class ContractTests
    {
        [Fact]
        public void RequestAndResponseTravelAsLowerCaseJson()
        {
            var request = Request.FromJson("{\"contract\":\"SystemManagement.SEMetrics\",\"command\":\"Get-SEHeartBeatMetrics\",\"payload\":\"{}\"}");
            Assert.Equal(("SystemManagement.SEMetrics", "Get-SEHeartBeatMetrics", "{}"), (request.Contract, request.Command, request.Payload));

            var response = new Response { ErrorCode = 404, ErrorDesc = "not supported", Payload = "{\"a\":1}", Type = ResponseType.Json };
            response.SetPerformanceData("addin", "5");
            var wire = JObject.Parse(response.ToJson());
            Assert.Equal(404, (int)wire["errorcode"]);
            Assert.Equal("not supported", (string)wire["errordesc"]);
            Assert.Equal("{\"a\":1}", (string)wire["payload"]);
            var back = Response.FromJson(wire.ToString());
            Assert.Equal((ResponseType.Json, "5"), (back.Type, back.Performance["addin"]));
        }

        [Fact]
        public void EventRequestReachesItsHandlerNotHandleRequest()
        {
            var addin = new RecordingAddin();
            var response = addin.HandleContract(null, new Request { Contract = "GarneVel.EventHub", Command = "SchedulerEvent", Payload = "{\"taskName\":\"Pulse\"}" });

            Assert.Equal(0, response.ErrorCode);
            Assert.Equal("Pulse", addin.Scheduled);
            Assert.Null(addin.Handled);
            Assert.Equal(404, addin.HandleContract(null, new Request { Contract = "GarneVel.EventHub", Command = "NoSuchEvent" }).ErrorCode);
        }

        private sealed class RecordingAddin : AddinBase
        {
            public string Scheduled;
            public Request Handled;

            public override string Name => "RecordingAddin";

            public override Response HandleRequest(Request req, Action<Response> progressCallback)
            {
                Handled = req;
                return new Response();
            }

            public override void OnSchedulerEvent(ScheduleEventArgs eventArgs) => Scheduled = eventArgs.TaskName;
        }
    }
}
