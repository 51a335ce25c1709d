using System;
using System.Linq;
using System.Threading;
using Evritra.VantageService.Utilities.Contract;
using GarneVel;
using GenericMessagingAddin;
using GenericMessagingAddin.Services.Repositories.Transaction;
using GenericMessagingAddin.Shared.Utilities.Patterns.Ioc;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Messaging.Tests
{
    public class ScheduledRunTests
    {
        private static bool WasQueued(Guid id) =>
            InstanceContainer.GetInstance().Resolve<IMessageTransactionAgent>().GetHistory(id, TransactionType.Queued).Any();

        /// <summary>Serves the service endpoint, as the service would, with the given quiet period; other test runs serve it too: wait for it.</summary>
        private static RpcServer ServeService(bool quiet)
        {
            var server = new RpcServer("8EEFA2E8-D033-4A08-A484-139C0B09371D");
            for (var i = 0; !server.Start(Answer); i++)
            {
                Assert.True(i < 300, "the service endpoint is served by another process");
                Thread.Sleep(200);
            }

            return server;

            bool Answer(string request, out string response, uint callerPid)
            {
                response = (string)JObject.Parse(request)["command"] == "Calc-QuietPeriod"
                    ? new Response { Payload = new JObject { ["isQuietPeriod"] = quiet }.ToString() }.ToJson()
                    : new Response { ErrorCode = 404 }.ToJson();
                return true;
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheDailyRunSchedulesUnrequestedMessagesUnlessItIsTheQuietPeriod(bool quiet)
        {
            var message = Addin.Toast(Addin.Services);
            message.RequestRequired = "false";
            var service = ServeService(quiet);
            try
            {
                RequestResponder.GetInstance().CollectAndDisplayNoRequestedMessagesAsync().Wait();
            }
            finally
            {
                service.Stop();
            }

            Assert.Equal(!quiet, WasQueued(message.Id));
        }
    }
}
