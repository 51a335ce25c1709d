/*
 * Holds the alg and typ header fields of a digest, under the short names token headers use.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System;

namespace GenericMessagingAddin.Model
{
    public class CmsDigestHeader : Serialization<CmsDigestHeader>
    {
        [JsonProperty("alg")]
        public string Algorithm { get; set; }

        [JsonProperty("typ")]
        public string Type { get; set; }
    }
}
