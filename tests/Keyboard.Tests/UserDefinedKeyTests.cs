using System;
using System.Linq;
using Evritra.VantageService.Utilities.Contract;
using IdeaKBDManagerAddin.Entry;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Keyboard.Tests
{
    public class UserDefinedKeyTests
    {
        private const string Contract = "SystemUtilities.IdeaKBDManager.UserDefinedKey";
        private const string Tree = @"SOFTWARE\Evritra\Evritra Settings KBDMgr\UserDefinedKey";
        private readonly AddinEntry _addin = new AddinEntry();
        private readonly string _type = "t" + Guid.NewGuid().ToString("N");

        private Response Send(string command, string contract = Contract, string payload = "") =>
            _addin.HandleContract(null, new Request { Contract = contract, Command = command, Payload = payload });

        private static string SetPayload(string type, params (string key, string value)[] settings) =>
            new JObject(new JProperty("SettingList", new JArray(new JObject(new JProperty("Setting",
                new JArray(new[] { ("UserDefinedKeyType", type) }.Concat(settings).Select(s => new JObject(new JProperty("key", s.Item1), new JProperty("value", s.Item2)))))))))
                .ToString();

        private JObject Stored(string type) =>
            (JObject)JObject.Parse(Send("Get-UserDefinedKey").Payload)["SettingList"]
                .First(i => i["Setting"].Any(s => (string)s["key"] == "UserDefinedKeyType" && (string)s["value"] == type));

        private static string Value(JObject item, string key) => (string)item["Setting"].First(s => (string)s["key"] == key)["value"];

        [Theory]
        [InlineData("1", "OPEN_WEB", "https://example.org/", "https://example.org/")]
        [InlineData("2", "SEND_KEY_SEQUENCE", "17 65 300", "17 65 44")]
        [InlineData("2", "SEND_KEY_SEQUENCE", "17 x 65", "17")]
        [InlineData("3", "INPUT_TEXT", "Kind regards", "Kind regards")]
        public void SetStoresTheActionAndGetReadsItBack(string action, string key, string value, string stored)
        {
            var response = Send("Set-UserDefinedKey", payload: SetPayload(_type, ("UserDefinedKeyActionType", action), (key, value)));

            Assert.Equal(0, response.ErrorCode);
            var item = Stored(_type);
            Assert.Equal(action, Value(item, "UserDefinedKeyActionType"));
            Assert.Equal(stored, Value(item, key));
        }

        [Fact]
        public void ActionChangeSwitchesTheActionAndRestoresItsSavedValue()
        {
            Send("Set-UserDefinedKey", payload: SetPayload(_type, ("UserDefinedKeyActionType", "3"), ("INPUT_TEXT", "typed")));
            Send("Set-UserDefinedKey", payload: SetPayload(_type, ("UserDefinedKeyActionType", "1"), ("OPEN_WEB", "https://example.org/")));

            Assert.Equal(0, Send("Set-UserDefinedKeyActionChange", payload: SetPayload(_type, ("UserDefinedKeyActionType", "3"))).ErrorCode);

            using (var key = Registry.CurrentUser.OpenSubKey(Tree + @"\" + _type))
            {
                Assert.Equal(3, key.GetValue("Action"));
                Assert.Equal("typed", key.GetValue("Parameter"));
            }
        }

        [Theory]
        [InlineData("C:\\Docs\\report.pdf", 0, "0")]
        [InlineData("C:\\Links\\editor.lnk", 0, "1")]
        [InlineData("C:\\Tools\\tool.exe", 1, "1")]
        public void LaunchFilesAreListedAsFileOrApp(string path, int validationType, string listedType)
        {
            var id = Guid.NewGuid().ToString("B");
            using (var key = Registry.CurrentUser.CreateSubKey(Tree + @"\" + _type + @"\LaunchAppFile\" + id))
            {
                key.SetValue("DisplayName", "entry");
                key.SetValue("FilePath", path);
                key.SetValue("ValidationType", validationType);
            }
            Send("Set-UserDefinedKey", payload: SetPayload(_type, ("UserDefinedKeyActionType", "3"), ("INPUT_TEXT", "")));

            var file = Stored(_type)["FileList"].Single();
            Assert.Equal(id, (string)file["key"]);
            Assert.Equal("entry", (string)file["value"]);
            Assert.Equal(listedType, (string)file["type"]);
        }

        [Fact]
        public void UnknownCommandAnswers404()
        {
            Assert.Equal(404, Send("Get-CapsNumLkOSDStatus", "SystemUtilities.IdeaKBDManager.HotkeyOSD").ErrorCode);
        }

        [Fact]
        public void UninstallOfTheAppDeletesTheUserDefinedKeys()
        {
            Send("Set-UserDefinedKey", payload: SetPayload(_type, ("UserDefinedKeyActionType", "1"), ("OPEN_WEB", "https://example.org/")));

            Assert.Equal(0, Send("AppxDeploymentEvent", "GarneVel.EventHub", "{\"trigger\":1}").ErrorCode);

            Assert.Null(Registry.CurrentUser.OpenSubKey(Tree));
            Assert.Empty(JObject.Parse(Send("Get-UserDefinedKey").Payload)["SettingList"]);
        }
    }
}
