/*
 * Same single isQuietPeriod flag as the QuietPeriodResponse in the Model namespace, declared again
 * in the messaging payload namespace.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace GenericMessagingAddin.PayloadTypes.Messaging
{
    public class QuietPeriodResponse : Serialization<QuietPeriodResponse>
    {
        [JsonProperty("isQuietPeriod")]
        public bool IsQuietPeriod { get; set; }
    }
}
