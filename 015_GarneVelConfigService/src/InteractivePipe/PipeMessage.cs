using System.Collections.Generic;
using GarneVel.ConfigService.ConfigService.Entity;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace GarneVel.ConfigService.InteractivePipe
{
    /// <summary>
    /// One message from the config agent to the service; each message sets one of its members.
    /// </summary>
    public class PipeMessage : Serialization<PipeMessage>
    {
        [JsonProperty("cloudConfig", NullValueHandling = NullValueHandling.Ignore)]
        public VantageServiceCloudConfig CloudConfig { get; set; }

        /// <summary>An addin found valid (/init), or the name of the event that an addin update waits on (/update).</summary>
        [JsonProperty("addin", NullValueHandling = NullValueHandling.Ignore)]
        public string Addin { get; set; }

        [JsonProperty("serviceUpdate", NullValueHandling = NullValueHandling.Ignore)]
        public string ServiceUpdate { get; set; }

        [JsonProperty("applicableAddins", NullValueHandling = NullValueHandling.Ignore)]
        public HashSet<string> ApplicableAddins { get; set; }

        [JsonProperty("fin", NullValueHandling = NullValueHandling.Ignore)]
        public string Fin { get; set; }
    }
}
