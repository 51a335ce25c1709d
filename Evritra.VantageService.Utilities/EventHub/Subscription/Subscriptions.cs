using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace Evritra.VantageService.Utilities.EventHub.Subscription
{
    /// <summary>
    /// One subscription the service holds for an addin: the event name and its arguments' JSON.
    /// </summary>
    public class EventSubscription : Serialization<EventSubscription>
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("subscriptionArgs")]
        public string SubscriptionArgsJson { get; set; }
    }
}
