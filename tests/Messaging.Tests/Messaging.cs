using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evritra.VantageService.Utilities.Contract;
using GenericMessagingAddin;
using GenericMessagingAddin.Entry;
using GenericMessagingAddin.Model;
using GenericMessagingAddin.Services.Cloud;
using GenericMessagingAddin.Services.Evaluation;
using GenericMessagingAddin.Services.Preferences;
using GenericMessagingAddin.Services.Repositories.Config;
using GenericMessagingAddin.Shared;
using GenericMessagingAddin.Shared.Utilities.Patterns.Ioc;

namespace Messaging.Tests
{
    /// <summary>
    /// The addin as the host loads it, with the config.xml and the UPE campaigns handed in through the addin's
    /// own seams (IConfigAgent, ICampaignDigestManager) instead of the cloud.
    /// </summary>
    internal static class Addin
    {
        internal static readonly List<Message> Campaigns = new List<Message>();

        internal static readonly AddinConfiguration Config = new AddinConfiguration
        {
            CloudConfiguration = new CloudConfiguration(),
            Configuration = new Configuration { QueuePaddingTimespan = "0:0:00:00", ScheduleMessagePaddingTimeSpan = "0:0:00:00" },
            CategoryList = new[]
            {
                new Category { CategoryId = "Marketing", SessionDuration = "1:0:00:00", SessionSpacing = "0:0:00:00", PerSession = "1" },
                new Category { CategoryId = "Services", SessionDuration = "1:0:00:00", SessionSpacing = "0:0:00:00", PerSession = "5" },
            },
            RevokedItemList = new[] { new Item { ItemId = "0c1f5d3e-1111-4d6a-9a33-000000000001" } },
            LocalizationList = new[] { new Text { Id = "Category.Name.Marketing", AppId = "TestApp", Lang = "en", Data = "Offers" } },
        };

        static Addin()
        {
            new AddinEntry();
            var container = InstanceContainer.GetInstance();
            container.RegisterInstance<IConfigAgent>(new ConfigStub());
            container.RegisterInstance<IPolicyAgent>(new PolicyAgent(container.Resolve<IConfigAgent>()));
            container.RegisterInstance<ICampaignDigestManager>(new CampaignStub());
            container.RegisterInstance<IMessageEvaluationAgent>(new MergedEvaluationAgent());
        }

        internal static Response Send(string contract, string command, string payload)
        {
            return RequestDispatcher.HandleRequest(new Request { Contract = contract, Command = command, Payload = payload });
        }

        private class ConfigStub : IConfigAgent
        {
            public Task<AddinConfiguration> GetConfigurationAsync() => Task.FromResult(Config);
        }

        private class CampaignStub : ICampaignDigestManager
        {
            public Task<IEnumerable<Message>> GetAllMessagesAsync() => Task.FromResult<IEnumerable<Message>>(Campaigns.ToList());

            public Task<Message> GetMessageAsync(Guid messageId) => Task.FromResult(Campaigns.FirstOrDefault(m => m.Id == messageId));
        }
    }
}
