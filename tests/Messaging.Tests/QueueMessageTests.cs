using System;
using Microsoft.Win32;
using GenericMessagingAddin.Model;
using Newtonsoft.Json.Linq;
using Xunit;
using Xunit.Abstractions;

namespace Messaging.Tests
{
    public class QueueMessageTests
    {
        private readonly ITestOutputHelper _out;

        public QueueMessageTests(ITestOutputHelper output)
        {
            _out = output;
        }

        [Fact]
        public void Explore()
        {
            Registry.ClassesRoot.CreateSubKey(@"AppUserModelId\Messaging.Tests!App").Dispose();
            var id = Guid.NewGuid();
            Addin.Campaigns.Add(new Message
            {
                Id = id, Title = "Test toast", Category = "Services", Association = "Messaging.Tests", FormatVersion = "1.2.0",
                RequestRequired = "true", MessageType = "WindowsToastMessage", AppUserModelId = "Messaging.Tests!App", Timespan = "0:0:00:05",
                TemplateData = "<toast><visual><binding template=\"ToastGeneric\"><text>Hello</text><text>World</text></binding></visual></toast>",
                DisplayStartDate = DateTime.Now.AddDays(-1).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture), DisplayEndDate = DateTime.Now.AddDays(1).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture), Initiative = "Marketing",
            });
            var r = Addin.Send("SystemManagement.Messaging", "Queue-Message", "{\"id\":\"" + id + "\",\"associatedApp\":\"Messaging.Tests\",\"requestingComponent\":\"test\"}");
            _out.WriteLine(r?.ToJson());
        }
    }
}
