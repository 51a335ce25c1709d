namespace GenericMessagingAddin.PayloadTypes.NotificationCenterContract
{
    using Evritra.VantageService.Utilities.SerializeUtil;
    using GenericMessagingAddin.PayloadTypes.Messaging.QueueMessageCommand;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Linq;
    using System;

    /// <summary>
    /// Get-Notifications payload: {"type": "Count"|"Content", "category": "All"|"Unread"}.
    /// </summary>
    public sealed class GetNotificationRequest : Serialization<GetNotificationRequest>
    {
        [JsonProperty("type"), JsonConverter(typeof(StringEnumConverter))]
        public GetNotificationType? Type { get; set; }

        [JsonProperty("category"), JsonConverter(typeof(StringEnumConverter))]
        public GetNotificationCategory? Category { get; set; }
    }

    /// <summary>The versioned (Ex) commands carry {"version": "2", "data": ...}.</summary>
    public sealed class GetNotificationRequestEx : Serialization<GetNotificationRequestEx>
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("data")]
        public GetNotificationRequest Data { get; set; }
    }

    public sealed class GetSingleNotificationRequestEx : Serialization<GetSingleNotificationRequestEx>
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("data")]
        public SingleNotificationData Data { get; set; }

        public sealed class SingleNotificationData
        {
            [JsonProperty("id")]
            public string Id { get; set; }
        }
    }

    /// <summary>Delete-Notifications payload: {"messageIds": [...]} or the bare id array.</summary>
    public sealed class DeleteNotificationRequest : Serialization<DeleteNotificationRequest>
    {
        [JsonProperty("messageIds")]
        public string[] MessageIds { get; set; }

        public static DeleteNotificationRequest FromString(string payload)
        {
            return new DeleteNotificationRequest { MessageIds = NotificationIds.Parse(payload) };
        }
    }

    public sealed class DeleteNotificationRequestEx : Serialization<DeleteNotificationRequestEx>
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("messageIds")]
        public string[] MessageIds { get; set; }
    }

    /// <summary>Read-Notifications payload: {"messageIds": [...]} or the bare id array.</summary>
    public sealed class ReadNotificationRequest : Serialization<ReadNotificationRequest>
    {
        [JsonProperty("messageIds")]
        public string[] MessageIds { get; set; }

        public static ReadNotificationRequest FromString(string payload)
        {
            return new ReadNotificationRequest { MessageIds = NotificationIds.Parse(payload) };
        }
    }

    public sealed class ReadNotificationRequestEx : Serialization<ReadNotificationRequestEx>
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("messageIds")]
        public string[] MessageIds { get; set; }
    }

    internal static class NotificationIds
    {
        /// <summary>Null when the payload is neither an id array nor an object holding messageIds.</summary>
        internal static string[] Parse(string payload)
        {
            try
            {
                var token = JToken.Parse(payload ?? string.Empty);
                return (token.Type == JTokenType.Array ? token : token["messageIds"])?.ToObject<string[]>();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public sealed class GetNotifyCenterStateRequestEx : Serialization<GetNotifyCenterStateRequestEx>
    {
        [JsonProperty("version")]
        public string Version { get; set; }
    }

    public sealed class SetNotifyCenterStateRequestEx : Serialization<SetNotifyCenterStateRequestEx>
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("enable")]
        public bool Enable { get; set; }
    }

    public sealed class GetSystemStateRequestEx : Serialization<GetSystemStateRequestEx>
    {
        [JsonProperty("version")]
        public string Version { get; set; }
    }

    public sealed class EnableSystemStateRequestEx : Serialization<EnableSystemStateRequestEx>
    {
        [JsonProperty("version")]
        public string Version { get; set; }
    }

    /// <summary>Add-Notification payload: an entry built by the caller; actions are kept as the caller wrote them.</summary>
    public sealed class AddNotificationRequest : Serialization<AddNotificationRequest>
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("initiative")]
        public string Initiative { get; set; }

        [JsonProperty("actions")]
        public JToken Actions { get; set; }
    }

    /// <summary>Add-CMSNotification payload: {"version": "2", "data": a Trigger-Message request}.</summary>
    public sealed class AddCMSNotificationRequest : Serialization<AddCMSNotificationRequest>
    {
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("data")]
        public TriggerMessageQueueRequest Data { get; set; }
    }

    /// <summary>
    /// A notification as Get-Notifications lists it; the stored WebAppNotification is that entry, serialized with
    /// its own JSON names.
    /// </summary>
    public interface WebAppNotificationRequest
    {
        string Category { get; }
    }
}
