using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace HeartbeatMetrics.Model.Power
{
    /// <summary>
    /// Setting Element
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class Setting
    {

        /// <summary>
        /// key element
        /// </summary>
        [JsonProperty("key")]
        public string Key { get; set; }
        /// <summary>
        /// value element
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; }

        /// <summary>
        /// empty Constructor
        /// </summary>
        public Setting()
        {
            // Both fields start empty instead of null, so callers can append to or Trim them
            // without a null check.
            Key = string.Empty;
            Value = string.Empty;
        }
    }
}
