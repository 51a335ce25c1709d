using Evritra.VantageService.Utilities.Contract;
using GarneVel;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;
using static Multimedia.Tests.MultimediaFixture;

namespace Multimedia.Tests
{
    [Collection("Multimedia")]
    public class BatteryToastTests
    {
        [Fact]
        public void MonthlyToastHandsOneNotificationPerCapacityStepToTheMessageCenter()
        {
            // LocalTest lets BatteryRate stand for the battery's capacity; the server plays the service that routes
            // NotificationCenter requests to the messaging addin.
            Set(Registry.CurrentUser, BatteryKey, "LocalTest", "1");
            Set(Registry.CurrentUser, BatteryKey, "BatteryRate", 85);
            var requests = new System.Collections.Generic.List<string>();
            var service = new RpcServer("8EEFA2E8-D033-4A08-A484-139C0B09371D");
            RpcServer.RequestHandler handler = (string request, out string response, uint callerPid) =>
            {
                requests.Add(request);
                response = new Response { ErrorCode = 0 }.ToJson();
                return true;
            };
            // Multimedia.runsettings gives these tests pipes of their own, so the endpoint is free here.
            Assert.True(service.Start(handler));
            try
            {
                const string scheduler = "{\"taskName\":\"EvritraBatteryPartSalesMonthlyToast\"}";
                Send("GarneVel.EventHub", "SchedulerEvent", scheduler);
                Send("GarneVel.EventHub", "SchedulerEvent", scheduler);
            }
            finally
            {
                service.Stop();
                Registry.CurrentUser.DeleteSubKeyTree(BatteryKey, false);
            }

            var add = requests.Find(r => r.Contains("Add-Notification"));
            Assert.Single(requests, r => r.Contains("Add-Notification"));
            var notification = JObject.Parse((string)JObject.Parse(add)["payload"]);
            Assert.Equal("NotificationCenter", (string)JObject.Parse(add)["contract"]);
            Assert.Equal("D2CB22C9-EA21-4555-B22E-6589DAE5BED9", (string)notification["id"]);
            Assert.Equal("Short battery life?", (string)notification["title"]);
        }
    }
}
