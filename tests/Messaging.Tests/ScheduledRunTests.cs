using System;
using System.IO;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using Evritra.VantageService.Utilities.LogUtil;
using GenericMessagingAddin.Services.Repositories.SQLite;
using GenericMessagingAddin.Services.Repositories.Transaction;
using GenericMessagingAddin.Shared.Utilities.Patterns.Ioc;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Messaging.Tests
{
    public class ScheduledRunTests
    {
        private const string Daily = "{\"taskName\":\"GenericMessagingAddin_Daily\"}";

        private static bool WasQueued(Guid id) =>
            InstanceContainer.GetInstance().Resolve<IMessageTransactionAgent>().GetHistory(id, TransactionType.Queued).Any();

        private static Guid Unrequested()
        {
            var message = Addin.Toast(Addin.Services);
            message.RequestRequired = "false";
            return message.Id;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheDailyRunSchedulesUnrequestedMessagesOutsideTheQuietPeriod(bool quiet)
        {
            // The addin asks the service about the quiet period only until a message was displayed.
            MessagingDatabase.GetInstance().ExecuteNonQuery(new SQLiteCommand("DELETE FROM MessageHistory WHERE ActionType = 'Displayed'"));
            var id = Unrequested();
            using (var service = new ServiceStandIn(new JObject { ["QuietPeriod"] = quiet }))
            {
                Addin.Event("SchedulerEvent", Daily);

                Assert.True(Addin.Eventually(() => service.Seen("VantageService.OOBE/Calc-QuietPeriod")));
                Assert.Equal(!quiet, Addin.Eventually(() => WasQueued(id), quiet ? 2 : 30));
            }
        }

        [Fact]
        public void APulsationDuringTheDailyRunBacksOff()
        {
            var id = Unrequested();
            var log = new FileInfo(Logger.LogFile).Length;
            Addin.Gate = new TaskCompletionSource<bool>();
            Addin.AtGate = false;
            using (new ServiceStandIn(new JObject()))
            {
                Addin.Event("SchedulerEvent", Daily);
                Assert.True(Addin.Eventually(() => Addin.AtGate));
                Addin.Event("SchedulerEvent", "{\"taskName\":\"GenericMessagingAddin_Pulsation\"}");

                Assert.True(Addin.Eventually(() => Tail(log).Contains("quit because isHandlingNonRequestedMessagesInDailySchedule is true")));
                Addin.Gate.SetResult(true);
                Addin.Gate = null;
                Assert.True(Addin.Eventually(() => WasQueued(id)));
            }
        }

        [Fact]
        public void AnAiTrialMessageIsQueuedWhenItsHypothesisIsOn()
        {
            using (new ServiceStandIn(new JObject { ["HypothesisGroups"] = new JObject { ["AITrialProgram_Copilot"] = "true" } }))
            {
                Addin.Event("SchedulerEvent", "{\"taskName\":\"GenericMessagingAddin_Pulsation\"}");

                Assert.True(Addin.Eventually(() => WasQueued(Addin.AiTrial.Id)));
            }
        }

        [Fact]
        public void TheSLRecsOfferIsValidatedAndItsDisplayFailureReported()
        {
            var data = new JObject { ["Offer"] = new JObject { ["uiTemplate"] = new JObject { ["name"] = "bsvar2", ["startPage"] = "PageOne" } }, ["ShouldShowOffer"] = true };
            using (var service = new ServiceStandIn(data))
            {
                Addin.Event("SessionChange", "{\"trigger\":0}");

                Assert.True(Addin.Eventually(() => service.Requests().Count(r => r == "SLSApi/Close") == 2));
                Assert.Equal(new[] { "SLSApi/Init", "SLSApi/ValidateSystem", "SLSApi/Close", "SLSApi/SetUIResult", "SLSApi/Close" }, service.Requests().Where(r => r.StartsWith("SLSApi/")));
            }
        }

        private static string Tail(long from)
        {
            using (var stream = new FileStream(Logger.LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Position = from;
                return new StreamReader(stream).ReadToEnd();
            }
        }
    }
}
