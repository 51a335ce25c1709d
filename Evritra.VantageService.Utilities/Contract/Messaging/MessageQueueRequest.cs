using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace Evritra.VantageService.Utilities.Contract.Messaging
{
    /// <summary>
    /// Payload of SystemManagement.Messaging/Queue-Message, with the wire names of the messaging
    /// addin's own copy of this type.
    /// </summary>
    public sealed class MessageQueueRequest : Serialization<MessageQueueRequest>
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("associatedApp")]
        public string AssociatedApp { get; set; }

        [JsonProperty("requestingComponent")]
        public string RequestingComponent { get; set; }
    }
}
