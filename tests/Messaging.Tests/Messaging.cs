using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.Contract;
using GenericMessagingAddin.Entry;
using GenericMessagingAddin.Model;
using GenericMessagingAddin.Services.Cloud;
using GenericMessagingAddin.Services.Evaluation;
using GenericMessagingAddin.Services.Preferences;
using GenericMessagingAddin.Services.Repositories.Config;
using GenericMessagingAddin.Shared;
using GenericMessagingAddin.Shared.Utilities.Patterns.Ioc;
using GenericMessagingAddin.Utilities;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using SLRecs;

namespace Messaging.Tests
{
    // The addin as the host loads it; config and campaigns come through its seams, not the cloud.
    internal static class Addin
    {
        internal static readonly List<Message> Campaigns = new List<Message>();

        // This run's own categories.
        internal static readonly string Marketing = "Marketing-" + Guid.NewGuid().ToString("N");
        internal static readonly string Services = "Services-" + Guid.NewGuid().ToString("N");
        internal const string App = "Messaging.Tests";
        internal static readonly Guid Revoked = Guid.NewGuid();
        internal static readonly Message AiTrial = Toast(Services);
        internal static readonly AddinEntry Entry;

        internal static TaskCompletionSource<bool> Gate;
        internal static volatile bool AtGate;

        internal static readonly AddinConfiguration Config = new AddinConfiguration
        {
            CloudConfiguration = new CloudConfiguration(),
            Configuration = new Configuration { QueuePaddingTimespan = "0:0:00:00", ScheduleMessagePaddingTimeSpan = "0:0:00:00" },
            // The policy rule names the last two categories.
            CategoryList = new[] { CategoryOf(Marketing, "1"), CategoryOf(Services), CategoryOf("Marketing"), CategoryOf("Services") },
            RevokedItemList = new[] { new Item { ItemId = Revoked.ToString() } },
            LocalizationList = new[] { new Text { Id = "Category.Name." + Marketing, AppId = App, Lang = "en", Data = "Offers" } },
        };

        private static Category CategoryOf(string id, string perSession = "50") =>
            new Category { CategoryId = id, SessionDuration = "1:0:00:00", SessionSpacing = "0:0:00:00", PerSession = perSession };

        static Addin()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "Messaging.Tests-" + Guid.NewGuid().ToString("N")));
            Registry.ClassesRoot.CreateSubKey(@"AppUserModelId\" + App + "!App").Dispose();
            Entry = new AddinEntry();
            Campaigns.Remove(AiTrial);
            LoadSettingsFiles();
            var container = InstanceContainer.GetInstance();
            container.RegisterInstance<IConfigAgent>(new ConfigStub());
            container.RegisterInstance<IPolicyAgent>(new PolicyAgent(container.Resolve<IConfigAgent>()));
            container.RegisterInstance<ICampaignDigestManager>(new CampaignStub());
            container.RegisterInstance<IMessageEvaluationAgent>(new MergedEvaluationAgent());
        }

        // The cloud settings (one AI-trial message) and SL-Recs switches, read once: laid out for that read, then restored.
        private static void LoadSettingsFiles()
        {
            var aiTrial = new JObject { ["Msgs"] = new JArray(new JObject { ["Name"] = "Copilot", ["Value"] = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(AiTrial.ToJson())) }) };
            var slRecs = new XElement("Addin", new XElement("Settings", new XElement("Setting", new XAttribute("Key", "GenericMessagingAddin.Notifications.SLRecs"), new XAttribute("Value", "true"))));
            var files = new Dictionary<string, string>
            {
                [Path.Combine(VantageConfigUtil.ConfigurationRoot, "SystemData", "ConfigService", "ConfigCache.json")] =
                    new JObject { ["Settings"] = new JObject { ["GenericMessagingAddin"] = new JObject { ["AITrialProgramMessages"] = aiTrial.ToString() } } }.ToString(),
                [Path.Combine(VantageConfigUtil.AddinRootFolder, "GenericMessagingAddin", "AddinManifest.xml")] = new XElement("Addin", new XElement("Settings",
                    new XElement("Setting", new XAttribute("Key", "GenericMessagingAddin.Notifications.SLRecs"), new XAttribute("Value", slRecs.ToString())),
                    new XElement("Setting", new XAttribute("Key", "GenericMessagingAddin.SLRecsUITemplate"), new XAttribute("Value", Guid.NewGuid() + "|bsvar2|1")))).ToString(),
            };
            var before = files.Keys.ToDictionary(f => f, f => File.Exists(f) ? File.ReadAllText(f) : null);
            try
            {
                foreach (var file in files)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file.Key));
                    File.WriteAllText(file.Key, file.Value);
                }

                AddinEnvironment.Setup(Entry.Name);
                AiTrialProgramAgent.GetInstance();
                SLRecsSettingsAgent.GetInstance().IsPromotionsEnabled();
            }
            finally
            {
                foreach (var file in before)
                {
                    if (file.Value == null) File.Delete(file.Key); else File.WriteAllText(file.Key, file.Value);
                }
            }
        }

        internal static Response Event(string name, string payload)
        {
            return Entry.HandleContract(null, new Request { Contract = AddinBase.EventContract, Command = name, Payload = payload });
        }

        internal static bool Eventually(Func<bool> condition, int seconds = 30)
        {
            for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; System.Threading.Thread.Sleep(100))
            {
                if (condition())
                {
                    return true;
                }
            }

            return condition();
        }

        internal static Message Toast(string category, Guid? id = null, string formatVersion = "1.2.0", int startInDays = -1)
        {
            var message = new Message
            {
                Id = id ?? Guid.NewGuid(), Title = "Test toast", Category = category, Association = App, FormatVersion = formatVersion,
                RequestRequired = "true", MessageType = "WindowsToastMessage", AppUserModelId = App + "!App", Timespan = "0:0:00:05",
                TemplateData = "<toast><visual><binding template=\"ToastGeneric\"><text>Hello</text><text>World</text></binding></visual></toast>",
                DisplayStartDate = Date(startInDays), DisplayEndDate = Date(startInDays + 2), Initiative = "Marketing",
            };
            Campaigns.Add(message);
            return message;
        }

        internal static JObject Queue(Guid id)
        {
            var response = Send("SystemManagement.Messaging", "Queue-Message", new JObject { ["id"] = id.ToString(), ["associatedApp"] = App, ["requestingComponent"] = "test" }.ToString());
            return JObject.Parse(response.Payload);
        }

        internal static Response Send(string contract, string command, string payload)
        {
            return RequestDispatcher.HandleRequest(new Request { Contract = contract, Command = command, Payload = payload });
        }

        private static string Date(int days) => DateTime.Now.AddDays(days).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);

        private class ConfigStub : IConfigAgent
        {
            public Task<AddinConfiguration> GetConfigurationAsync() => Task.FromResult(Config);
        }

        private class CampaignStub : ICampaignDigestManager
        {
            public async Task<IEnumerable<Message>> GetAllMessagesAsync()
            {
                AtGate = true;
                await (Gate?.Task ?? Task.FromResult(true));
                return Campaigns.ToList();
            }

            public Task<Message> GetMessageAsync(Guid messageId) => Task.FromResult(Campaigns.FirstOrDefault(m => m.Id == messageId));
        }
    }
}
