namespace SLRecs {
    using Newtonsoft.Json;
    using System;

    public class SLRecsUITemplate {
        /// <summary>
        /// Left out of the JSON, so the library sees only name and version.
        /// </summary>
        [JsonIgnore]
        public Guid MsgId { get; set; }
        [JsonProperty(PropertyName = "name")]
        public string FriendlyName { get; set; }
        [JsonProperty(PropertyName = "version")]
        public int Version { get; set; }
    }
}
