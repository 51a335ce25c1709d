/*
 * Joins a header and a payload into one digest object, read from the Header and Payload JSON keys.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace GenericMessagingAddin.Model
{
    public class CmsMessageDigest : Serialization<CmsMessageDigest>
    {
        [JsonProperty("Header")]
        public CmsDigestHeader Header { get; set; }

        [JsonProperty("Payload")]
        public CmsDigestPayload Payload { get; set; }
    }
}
