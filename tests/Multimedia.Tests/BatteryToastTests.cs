using System;
using System.Collections.Generic;
using System.IO;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.DeviceInformation;
using GarneVel;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using PartsSaleStandIn;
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
            // LocalTest lets BatteryRate stand for the battery's capacity.
            Set(Registry.CurrentUser, BatteryKey, "LocalTest", "1");
            Set(Registry.CurrentUser, BatteryKey, "BatteryRate", 85);
            var requests = ServiceRequestsDuring(() =>
            {
                const string scheduler = "{\"taskName\":\"EvritraBatteryPartSalesMonthlyToast\"}";
                Send("GarneVel.EventHub", "SchedulerEvent", scheduler);
                Send("GarneVel.EventHub", "SchedulerEvent", scheduler);
            });

            var add = requests.Find(r => r.Contains("Add-Notification"));
            Assert.Single(requests, r => r.Contains("Add-Notification"));
            var notification = JObject.Parse((string)JObject.Parse(add)["payload"]);
            Assert.Equal("NotificationCenter", (string)JObject.Parse(add)["contract"]);
            Assert.Equal("D2CB22C9-EA21-4555-B22E-6589DAE5BED9", (string)notification["id"]);
            Assert.Equal("Short battery life?", (string)notification["title"]);
        }

        [Fact]
        public void NewerToastReachesTheMessageCenterWhenThePartsSaleServerSellsThisMachineABattery()
        {
            Set(Registry.LocalMachine, @"SOFTWARE\Evritra\VantageService\AddinSettings\MultimediaAddin", "PartsSaleServer", "http://127.0.0.1:18793");
            var part = new JObject { ["sn"] = Device.Smbios.EvritraSerialNumber ?? "", ["mtm"] = Device.Smbios.Mtm ?? "", ["countryCode"] = Device.Os.CurrentGeo, ["partIframe"] = "battery" };
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "parts-sale")).FullName;
            File.WriteAllText(Path.Combine(folder, "parts.json"), new JArray { part }.ToString());
            List<string> requests;
            try
            {
                using (new PartsSaleServer(18793, folder))
                    requests = ServiceRequestsDuring(() => Send("GarneVel.EventHub", "SchedulerEvent", "{\"taskName\":\"EvritraBatteryPartSalesMonthlyToastEx\"}"));
            }
            finally
            {
                using (var settings = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Evritra\VantageService\AddinSettings\MultimediaAddin", true))
                    settings.DeleteValue("PartsSaleServer", false);
            }

            var add = requests.Find(r => r.Contains("Add-Notification"));
            Assert.Equal("ABC1A4B3-C2E9-4531-BDA2-A65A7682DC2A", (string)JObject.Parse((string)JObject.Parse(add)["payload"])["id"]);
        }

        // The requests the addin sends to the service while run runs.
        private static List<string> ServiceRequestsDuring(Action run)
        {
            var requests = new List<string>();
            var service = new RpcServer("8EEFA2E8-D033-4A08-A484-139C0B09371D");
            RpcServer.RequestHandler handler = (string request, out string response, uint callerPid) =>
            {
                requests.Add(request);
                response = new Response { ErrorCode = 0 }.ToJson();
                return true;
            };
            Assert.True(service.Start(handler));
            try
            {
                run();
            }
            finally
            {
                service.Stop();
                Registry.CurrentUser.DeleteSubKeyTree(BatteryKey, false);
            }
            return requests;
        }
    }
}
