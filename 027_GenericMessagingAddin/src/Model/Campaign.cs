/*
 * Holds one campaign read from or written to JSON, with its id, description and list of messages.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace GenericMessagingAddin.Model
{
    public class Campaign : Serialization<Campaign>
    {
        [JsonProperty("Id")]
        public string Id { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }

        /// <summary>
        /// Maps the JSON key Features onto Messages.
        /// </summary>
        [JsonProperty("Features")]
        public Message[] Messages { get; set; }
    }
}
