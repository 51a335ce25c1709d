using Evritra.VantageService.Utilities.Contract;
using Newtonsoft.Json.Linq;
using SEHeartBeatAddin.Entry;
using Xunit;

namespace Core.Tests
{
    public class SEHeartBeatAddinTests
    {
        [Fact]
        public void GetSEHeartBeatMetricsAnswersWithTheSettingList()
        {
            // No feature addin answers here: each agent's RPC fails and adds nothing.
            var response = new AddinEntry().HandleContract(null, new Request { Contract = "SystemManagement.SEMetrics", Command = "Get-SEHeartBeatMetrics" });

            Assert.Equal(0, response.ErrorCode);
            Assert.Equal(ResponseType.Json, response.Type);
            Assert.NotNull(JObject.Parse(response.Payload)["settingList"]);
        }

        [Theory]
        [InlineData("SystemManagement.SEMetrics", "Get-Nothing")]
        [InlineData("SystemManagement.Other", "Get-SEHeartBeatMetrics")]
        public void UnknownContractOrCommandIs404(string contract, string command)
        {
            var response = new AddinEntry().HandleContract(null, new Request { Contract = contract, Command = command });

            Assert.Equal(404, response.ErrorCode);
            Assert.Equal($"{contract}-{command} is not supported", response.ErrorDesc);
        }
    }
}
