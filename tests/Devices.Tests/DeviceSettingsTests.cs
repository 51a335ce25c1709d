using System;
using System.Linq;
using DeviceSettingsSystemAddin.ContractHandlers.UEFIHandler.FlipToBoot;
using DeviceSettingsSystemAddin.Entry;
using DeviceSettingsSystemAddin.Mock.UEFI;
using Evritra.VantageService.Utilities.Contract;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Devices.Tests
{
    public class DeviceSettingsTests
    {
        private static Response Send(string contract, string command, string payload = "") =>
            RequestDispatcher.HandleRequest(new Request { Contract = contract, Command = command, Payload = payload });

        private static string Setting(Response response, string key) =>
            (string)JObject.Parse(response.Payload)["settingList"].First(s => (string)s["key"] == key)["value"];

        private class Firmware : IUEFI
        {
            public bool Uefi = true;
            public int Value;
            public int WriteResult;
            public bool IsUefiMode() => Uefi;
            public int GetDataFromUefi() => Value;
            public int SetDataFromUefi(bool enable) { Value = enable ? 1 : 0; return WriteResult; }
            public bool SetPrivilege(bool enable) => true;
        }

        [Theory]
        [InlineData(true, 1, "0", "1", "1")]
        [InlineData(true, 7, "0", "0", "7")]
        [InlineData(false, 1, "2", "0", "1")]
        public void FlipToBootReportsTheFirmwareVariable(bool uefi, int value, string errorCode, string supported, string mode)
        {
            UEFIProxy.Impl = new Firmware { Uefi = uefi, Value = value };
            var response = Send("SystemManagement.FlipToBoot", "Get-Capability");
            Assert.Equal(errorCode, Setting(response, "ErrorCode"));
            Assert.Equal(supported, Setting(response, "Supported"));
            Assert.Equal(uefi ? mode : "1", Setting(response, "CurrentMode"));
            UEFIProxy.Impl = new UEFISystem();
        }

        [Theory]
        [InlineData("Enable-Feature", 0, "0", 1)]
        [InlineData("Disable-Feature", 0, "0", 0)]
        [InlineData("Enable-Feature", 5, "2", 1)]
        public void FlipToBootWritesTheFirmwareVariable(string command, int writeResult, string errorCode, int written)
        {
            var firmware = new Firmware { Value = -1, WriteResult = writeResult };
            UEFIProxy.Impl = firmware;
            Assert.Equal(errorCode, Setting(Send("SystemManagement.FlipToBoot", command), "ErrorCode"));
            Assert.Equal(written, firmware.Value);
            UEFIProxy.Impl = new UEFISystem();
        }

        [Fact]
        public void SuperResolutionToggleAndRatingGoToTheRegistry()
        {
            const string addinKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Evritra\VantageService\DeviceSettingsSystemAddin";
            const string statusKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Evritra\VantageService\SuperResolution";
            const string sr = "SystemManagement.SuperResolution";
            Assert.Equal("0", Setting(Send(sr, "Enable-Feature"), "ErrorCode"));
            Assert.Equal("1", Registry.GetValue(addinKey, "SRState", null));
            Assert.Equal("1", Registry.GetValue(statusKey, "SuperResolutionStatus", null));
            Assert.Equal("0", Setting(Send(sr, "Disable-Feature"), "ErrorCode"));
            Assert.Equal("0", Registry.GetValue(addinKey, "SRState", null));
            Assert.Equal("0", Setting(Send(sr, "Set-Rating", "{\"Score\":4,\"Level\":2}"), "ErrorCode"));
            Assert.Equal(4, Registry.GetValue(addinKey, "Score", null));
            Assert.Equal("1", Setting(Send(sr, "Set-Rating", "not json"), "ErrorCode"));
        }

        [Fact]
        public void ForteMicWritesTheCaptureEndpointProperty()
        {
            string endpoint = "{0.0.1.00000000}.{" + Guid.NewGuid() + "}";
            string path = @"SOFTWARE\Microsoft\Windows\CurrentVersion\MMDevices\Audio\Capture\" + endpoint;
            Registry.LocalMachine.CreateSubKey(path + @"\FxProperties").Dispose();
            string payload = "{\"settingList\":[{\"setting\":[{\"key\":\"" + endpoint + "\",\"value\":\"{1da5d803-d492-4edd-8c23-e0c0ffee7f0e},5|1\"}]}]}";
            var response = Send("SystemManagement.Regedit", "Set-ForteMic", payload);
            Assert.Equal("1", Setting(response, "Status"));
            using (var key = Registry.LocalMachine.OpenSubKey(path + @"\FxProperties"))
                Assert.Equal(1, key.GetValue("{1da5d803-d492-4edd-8c23-e0c0ffee7f0e},5"));
            Registry.LocalMachine.DeleteSubKeyTree(path);
        }

        [Theory]
        [InlineData("String", "abc", "1", "abc")]
        [InlineData("DWord", "42", "1", 42)]
        [InlineData("Binary", "01", "0", null)]
        public void WidgetPathRegistrationWritesEachValueKind(string kind, string value, string status, object stored)
        {
            string subKey = @"SOFTWARE\Evritra\HotkeyWidget\" + Guid.NewGuid().ToString("N");
            string keys = Entry("Hive", "HKCU") + "," + Entry("SubKey", subKey);
            var response = Send("SystemManagement.Regedit", "RegisterWidgetPath",
                "{\"settingList\":[" + keys + "," + Entry("ItemName", "Location") + "," + Entry("ItemValue", value) + "," + Entry("ItemType", kind) + "]}");
            Assert.Equal(status, Setting(response, "Status"));
            Assert.Equal(stored, Registry.GetValue(@"HKEY_CURRENT_USER\" + subKey, "Location", null));

            Assert.Equal("1", Setting(Send("SystemManagement.Regedit", "UnRegisterWidgetPath", "{\"settingList\":[" + keys + "]}"), "Status"));
            Assert.Null(Registry.CurrentUser.OpenSubKey(subKey));
        }

        [Fact]
        public void AKeyOutsideTheWidgetKeyIsNeitherWrittenNorDeleted()
        {
            string subKey = @"SOFTWARE\DevicesTests\" + Guid.NewGuid().ToString("N");
            Registry.CurrentUser.CreateSubKey(subKey).Dispose();
            string keys = Entry("Hive", "HKCU") + "," + Entry("SubKey", subKey);
            Assert.Equal("0", Setting(Send("SystemManagement.Regedit", "RegisterWidgetPath",
                "{\"settingList\":[" + keys + "," + Entry("ItemName", "Location") + "," + Entry("ItemValue", "abc") + "," + Entry("ItemType", "String") + "]}"), "Status"));
            Assert.Equal("0", Setting(Send("SystemManagement.Regedit", "UnRegisterWidgetPath", "{\"settingList\":[" + keys + "]}"), "Status"));
            Assert.Null(Registry.GetValue(@"HKEY_CURRENT_USER\" + subKey, "Location", null));
            Registry.CurrentUser.DeleteSubKey(subKey);
        }

        private static string Entry(string k, string v) => "{\"key\":\"" + k + "\",\"value\":\"" + v.Replace(@"\", @"\\") + "\"}";

        [Fact]
        public void AnUnknownCommandIs404()
        {
            Assert.Equal(404, Send("SystemManagement.Regedit", "Get-ForteMic").ErrorCode);
        }
    }
}
