namespace SLRecs {
    using Newtonsoft.Json;
    using SLRecs;
    using System.Collections.Generic;

    /// <summary>
    /// Serialized to JSON for the library as {"uiTemplates":[{"name":...,"version":...}]}.
    /// </summary>
    public class SlRecsSupportedUiTemplates {
        [JsonProperty(PropertyName = "uiTemplates")]
        public List<SLRecsUITemplate> UiTemplates { get; set; }

        public override string ToString() {
            return JsonConvert.SerializeObject(this);
        }
    }
}
