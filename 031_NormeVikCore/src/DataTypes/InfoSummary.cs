using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// Class that represents a component that contains a Name, Index and Value
    /// </summary>
    [JsonObject]
    public sealed class InfoSummary : Serialization<InfoSummary>
    {
        /// <summary>
        /// Name of the information entry.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Index of the entry
        /// </summary>
        [JsonProperty(PropertyName = "index")]
        public string Index { get; set; }

        /// <summary>
        /// Value of the entry
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }
    }
}
