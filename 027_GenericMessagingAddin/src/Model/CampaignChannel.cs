/*
 * Holds one channel entry from JSON: id, name, type and the messages it carries.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System;

namespace GenericMessagingAddin.Model
{
    public class CampaignChannel: Serialization<CampaignChannel>
    {
        [JsonProperty("Id")]
        public string Id { get; set; }


        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("Type")]
        public string Type { get; set; }

        /// <summary>
        /// Each entry is a full Message, so its Priority and date setters run as the array is
        /// deserialized.
        /// </summary>
        [JsonProperty("Messages")]
        public Message[] Messages { get; set; }

    }
}
