using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// The key/value metadata pairs.
    /// </summary>
    [JsonObject]
    public sealed class Data : Serialization<Data>
    {
        /// <summary>
        /// Gets or sets the key of this metadata.
        /// </summary>
        [JsonProperty("key")]
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the value of this metadata.
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
