using System;
using System.Linq;
using GenericMessagingAddin;
using GenericMessagingAddin.Services.Repositories.Transaction;
using GenericMessagingAddin.Shared.Utilities.Patterns.Ioc;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Messaging.Tests
{
    public class ScheduledRunTests
    {
        private static bool WasQueued(Guid id) =>
            InstanceContainer.GetInstance().Resolve<IMessageTransactionAgent>().GetHistory(id, TransactionType.Queued).Any();

        [Fact]
        public void TheDailyRunSchedulesUnrequestedMessages()
        {
            var message = Addin.Toast(Addin.Services);
            message.RequestRequired = "false";

            // Without the service (or with one that does not know the contract) the addin checks the quiet period
            // itself: a machine that is not a new Windows is never in it.
            RequestResponder.GetInstance().CollectAndDisplayNoRequestedMessagesAsync().Wait();

            Assert.True(WasQueued(message.Id));
        }
    }
}
