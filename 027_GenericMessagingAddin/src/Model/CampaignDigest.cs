/*
 * Wraps a campaign query result from JSON: free-form metadata, the campaigns found under results,
 * and a tag list.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GenericMessagingAddin.Model
{
    public class CampaignDigest : Serialization<CampaignDigest>
    {
        /// <summary>
        /// Kept as a raw JObject, so its fields are not bound to a type.
        /// </summary>
        [JsonProperty("metadata")]       
        public JObject MetaData { get; set; }

        [JsonProperty("results")]
        public Campaign[] Campaigns { get; set; }

        [JsonProperty("tags")]
        public string[] Tags { get; set; }
    }
}
