using System;
using GenericMessagingAddin.Services.Repositories.Transaction;
using GenericMessagingAddin.Shared.Utilities.Patterns.Ioc;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Messaging.Tests
{
    public class QueueMessageTests
    {
        [Theory]
        [InlineData("{}")]
        [InlineData("{\"id\":\"not-a-guid\",\"associatedApp\":\"Messaging.Tests\"}")]
        public void AnInvalidRequestIsErrorCode1(string payload)
        {
            Assert.Equal(1, Addin.Send("SystemManagement.Messaging", "Queue-Message", payload).ErrorCode);
        }

        [Theory]
        [InlineData("revoked", "Revoked")]
        [InlineData("future", "DisplayDate-TimeNotInDisplayRange")]
        [InlineData("format", "IncompatibleFormatVersion")]
        [InlineData("unknown", "An error occured")]
        public void AMessageThatFailsEvaluationIsNotQueued(string kind, string reason)
        {
            var id = kind == "unknown" ? Guid.NewGuid()
                : Addin.Toast(Addin.Services, kind == "revoked" ? Addin.Revoked : (Guid?)null, kind == "format" ? "9.0" : "1.2.0", kind == "future" ? 3 : -1).Id;

            var result = Addin.Queue(id);

            Assert.Equal("Fail", (string)result["result"]);
            Assert.StartsWith(reason, (string)result["description"]);
        }

        [Fact]
        public void AMessageIsQueuedOnTheLastDayOfItsDisplayRange()
        {
            Assert.Equal("Success", (string)Addin.Queue(Addin.Toast(Addin.Services, startInDays: -2).Id)["result"]);
        }

        [Fact]
        public void TheCategorySessionLimitAndTheUserPreferenceStopMessages()
        {
            var shown = Addin.Toast(Addin.Marketing).Id;
            Assert.Equal("Success", (string)Addin.Queue(shown)["result"]);
            InstanceContainer.GetInstance().Resolve<IMessageTransactionAgent>().RecordTransaction(shown, TransactionType.Displayed);
            Assert.StartsWith("Category-ExceedMaxAllowedPerSession", (string)Addin.Queue(Addin.Toast(Addin.Marketing).Id)["description"]);

            string Preference(int value) => new JObject { ["appId"] = Addin.App, ["categoryList"] = new JArray(new JObject { ["id"] = Addin.Services, ["settingValue"] = value }) }.ToString();
            var set = Addin.Send("SystemManagement.Messaging", "Set-MessagingPreference", Preference(2));
            var get = JObject.Parse(Addin.Send("SystemManagement.Messaging", "Get-MessagingPreference", "{\"appId\":\"" + Addin.App + "\",\"Lang\":\"en\"}").Payload);

            Assert.Equal("Success", (string)JObject.Parse(set.Payload)["result"]);
            Assert.Equal(2, (int)get.SelectToken($"appPreference.categoryList[?(@.id=='{Addin.Services}')].settingValue"));
            Assert.Equal("Offers", (string)get.SelectToken($"appPreference.categoryList[?(@.id=='{Addin.Marketing}')].displayName"));
            Assert.Equal("Category-CategoryDisableBySettings-category settings: " + Addin.Services, (string)Addin.Queue(Addin.Toast(Addin.Services).Id)["description"]);
            Addin.Send("SystemManagement.Messaging", "Set-MessagingPreference", Preference(1));
        }

        [Fact]
        public void AServicesMessageIsStoppedByItsOwnPolicyThoughAnUnsetMarketingOneComesFirst()
        {
            var key = $@"Software\Policies\Evritra\{Addin.App}";
            using (var policy = Registry.LocalMachine.CreateSubKey(key + @"\Messaging"))
                policy.SetValue("Services", 0);
            try
            {
                Assert.StartsWith("Category-CategoryDisabledByAd", (string)Addin.Queue(Addin.Toast("Services").Id)["description"]);
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(key);
            }
        }

        [Fact]
        public void AClickIsForwardedAndAnUnknownToastIsNotDismissed()
        {
            var message = Addin.Toast(Addin.Services);
            var forward = Addin.Send("SystemManagement.Messaging", "Forward-MessageInvocation",
                new JObject { ["arguments"] = $"notificationId={message.Id}&buttonclicked=content&telemetry_sessionId=1" }.ToString());
            var dismiss = Addin.Send("SystemManagement.Messaging", "Dismiss-Message", "{\"toastDialogId\":\"" + Guid.NewGuid() + "\"}");

            Assert.Equal("Success", (string)JObject.Parse(forward.Payload)["result"]);
            Assert.Equal("Fail", (string)JObject.Parse(dismiss.Payload)["result"]);
        }
    }
}
