/*
 * Holds a digest payload: token-style claims (nbf, exp, iat, iss, aud), the messages found under
 * Results, and a metadata block.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace GenericMessagingAddin.Model
{
    public class CmsDigestPayload : Serialization<CmsDigestPayload>
    {
        /// <summary>
        /// The claims stay strings, so no time parsing or range check happens when they are read.
        /// </summary>
        [JsonProperty("nbf")]
        public string NotBefore { get; set; }

        [JsonProperty("exp")]
        public string Expiration { get; set; }

        [JsonProperty("iat")]
        public string IssuedAt { get; set; }

        [JsonProperty("iss")]
        public string Issuer { get; set; }

        [JsonProperty("aud")]
        public string Audience { get; set; }

        [JsonProperty("Results")]
        public Message[] Messages { get; set; }

        [JsonProperty("Metadata")]
        public CmsDigestMetadata Metadata { get; set; }
    }
}
