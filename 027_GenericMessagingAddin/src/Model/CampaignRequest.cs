/*
 * Defines the JSON body of a campaign request: the user's identity, a channel name, a context of
 * locale and device attributes, and whether tags are wanted. CampaignContext is the object nested
 * under the context key.
 */
using RenlaVan.Models.Identity;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace GenericMessagingAddin.Model
{
    public class CampaignRequest : Serialization<CampaignRequest>
    {
        [JsonProperty("identity")]
        public UserIdentity Identity { get; set; }

        [JsonProperty("channel")]
        public string Channel { get; set; }

        [JsonProperty("context")]
        public CampaignContext Context { get; set; }

        /// <summary>
        /// Written as hasTags; being a bool, it is false when the key is absent.
        /// </summary>
        [JsonProperty("hasTags")]
        public bool HasTags { get; set; }
    }

    public class CampaignContext : Serialization<CampaignContext>
    {
        [JsonProperty("lang")]
        public string Language { get; set; }

        /// <summary>
        /// Only lang is lowercase; the other context keys keep the exact casing given in their
        /// attributes, such as GEO and SmbRole, when written.
        /// </summary>
        [JsonProperty("Brand")]
        public string Brand { get; set; }

        [JsonProperty("GEO")]
        public string GEO { get; set; }

        [JsonProperty("Family")]
        public string Family { get; set; }

        [JsonProperty("MTM")]
        public string MTM { get; set; }

        [JsonProperty("OEM")]
        public string OEM { get; set; }

        [JsonProperty("Segment")]
        public string Segment { get; set; }

        [JsonProperty("SmbRole")]
        public string SmbRole { get; set; }

        [JsonProperty("EnclosureType")]
        public string EnclosureType { get; set; }
    }
}
