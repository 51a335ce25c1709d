/*
 * Carries the self-select settings (custom tags, segment and role) as JSON string properties.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace GarneVel.ConfigService.ConfigService
{
    // ReSharper disable once InconsistentNaming
    public class SelfSelectConfig : Serialization<SelfSelectConfig>
    {
        /// <summary>
        /// A comma-separated list that FilterDataSource splits into an array.
        /// </summary>
        [JsonProperty("customtags")]
        public string CustomTags { get; set; }
        [JsonProperty("segment")]
        public string Segment { get; set; }
        [JsonProperty("smbRole")]
        public string SmbRole { get; set; }
    }
}
