using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.Contract;
using Newtonsoft.Json.Linq;
using VeldeVik.Entry;
using Xunit;

namespace Devices.Tests
{
    public class AccountAddinTests
    {
        private static Response Send(string command, string payload) =>
            RequestDispatcher.HandleRequest(new Request { Contract = "SystemManagement.EvritraAccount", Command = command, Payload = payload });

        [Fact]
        public void ABrowserLoginAnswersTheSilentTokenUntilItIsCleared()
        {
            Assert.Equal(0, Send("Set-BrowserLoginUserInfo", "{\"userName\":\"Ann\",\"userId\":\"u7\"}").ErrorCode);
            var silent = JObject.Parse(Send("Get-TokenSilently", "{'appId':'YOUR_APP_ID'}").Payload);
            Assert.Equal("Ann", (string)silent["userName"]);
            Assert.Equal(200, (int)silent["status"]);

            Assert.Equal(0, Send("Clear-BrowserLoginUserInfo", "{}").ErrorCode);
            Assert.Null(AddinSetting.CurrentUser.Read("LidUserName"));
        }
    }
}
