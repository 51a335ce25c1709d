/*
 * JSON model for the app block of a payload; Newtonsoft fails when any of the three
 * Required.Always fields is null or missing, while the channel is optional.
 */
using Newtonsoft.Json;

namespace Features.Metrics.Models
{
    class AppInfo
    {
        [JsonProperty(PropertyName = "a_key", Required = Required.Always)]
        public string AppID { get; set; }

        [JsonProperty(PropertyName = "a_ver", Required = Required.Always)]
        public string AppVersion { get; set; }

        [JsonProperty(PropertyName = "a_name", Required = Required.Always)]
        public string AppName { get; set; }

        [JsonProperty(PropertyName = "a_channel")]
        public DeliveryChannel Channel { get; set; }
    }
}
