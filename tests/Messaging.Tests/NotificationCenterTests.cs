using System;
using System.Linq;
using GenericMessagingAddin.Model;
using GenericMessagingAddin.PayloadTypes.NotificationCenterContract;
using GenericMessagingAddin.Services.Repositories.NotificationCenter;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Messaging.Tests
{
    public class NotificationCenterTests
    {
        private static Guid Store(string category = null)
        {
            var entry = WebAppNotification.FromAddNotificationRequest(new AddNotificationRequest { Id = Guid.NewGuid(), Title = "t", Content = "c", Initiative = "Service" });
            entry.Category = category;
            Assert.True(new WebAppNotificationRepository().AddNotification(entry));
            return entry.MessageId;
        }

        private static string Nc(string command, string payload)
        {
            return Addin.Send("NotificationCenter", command, payload).Payload;
        }

        private static int Unread() => int.Parse(Nc("Get-Notifications", "{\"type\":\"Count\",\"category\":\"Unread\"}"));

        [Fact]
        public void EntriesAreCountedListedReadAndDeleted()
        {
            var first = Store();
            var second = Store();
            var unread = Unread();

            Nc("Read-Notifications", "{\"messageIds\":[\"" + first + "\"]}");
            Nc("Delete-NotificationsEx", "{\"version\":\"2\",\"messageIds\":[\"" + second + "\"]}");
            var all = JArray.Parse(Nc("Get-Notifications", "{\"type\":\"Content\",\"category\":\"All\"}"));

            Assert.Equal(unread - 2, Unread());
            Assert.True((bool)all.Single(x => (Guid)x["id"] == first)["read"]);
            Assert.DoesNotContain(all, x => (Guid)x["id"] == second);
            Assert.Equal("null", Nc("Get-SingleNotification", "{\"version\":\"2\",\"data\":{\"id\":\"" + second + "\"}}"));
        }

        [Fact]
        public void InappTilesAreListedOnlyByTheVersion2Contract()
        {
            var tile = Store("InappMessageTile");

            var v1 = JArray.Parse(Nc("Get-Notifications", "{\"type\":\"Content\",\"category\":\"Unread\"}"));
            var v2 = JArray.Parse(Nc("Get-NotificationsEx", "{\"version\":\"2\",\"data\":{\"type\":\"Content\",\"category\":\"Unread\"}}"));

            Assert.DoesNotContain(v1, x => (Guid)x["id"] == tile);
            Assert.Contains(v2, x => (Guid)x["id"] == tile);
        }

        [Theory]
        [InlineData("Get-NotificationsEx", "{\"version\":\"1\",\"data\":{\"type\":\"Count\",\"category\":\"All\"}}")]
        [InlineData("Read-NotificationsEx", "{\"messageIds\":[\"0f8fad5b-d9cb-469f-a165-70867728950e\"]}")]
        [InlineData("Get-SingleNotification", "{\"version\":\"3\",\"data\":{\"id\":\"0f8fad5b-d9cb-469f-a165-70867728950e\"}}")]
        [InlineData("Set-StateEx", "{\"version\":\"1\",\"enable\":true}")]
        public void AnExRequestOfAnotherVersionIsRefused(string command, string payload)
        {
            var response = Addin.Send("NotificationCenter", command, payload);

            Assert.Equal(-1, response.ErrorCode);
            Assert.Equal("Unrecognized version number", response.Payload);
        }

        [Fact]
        public void TheBadgeSwitchIsSetAndReadBack()
        {
            Assert.Equal("False", Nc("Set-State", "false"));
            Assert.Equal("False", Nc("Get-StateEx", "{\"version\":\"2\"}"));
            Assert.Equal("True", Nc("Set-StateEx", "{\"version\":\"2\",\"enable\":true}"));
        }
    }
}
