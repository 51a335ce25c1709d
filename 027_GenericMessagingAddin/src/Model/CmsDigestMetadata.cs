/*
 * Holds digest metadata, a token, a count and a hash of revisions, each bound to its JSON key.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace GenericMessagingAddin.Model
{
    public class CmsDigestMetadata : Serialization<CmsDigestMetadata>
    {
        [JsonProperty("Token")]
        public string Token { get; set; }

        [JsonProperty("Count")]
        public int Count { get; set; }

        [JsonProperty("HashOfRevisions")]
        public string HashOfRevisions { get; set; }
    }

}
