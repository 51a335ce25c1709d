using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace DeviceSettingsHeartbeatAddin.Model.Generic
{
    /// <summary>
    /// The KeyChild data structure
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class KeyChild
    {
        /// <summary>
        /// Gets or sets what kind registry key
        /// </summary>
        [JsonProperty("type")]
        public RegistryKind Type { get; set; }

        /// <summary>
        /// Gets or sets the name of the registry key
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the value of the registry key
        /// If Type = SubKey, name = Name of the SubKey , value = "".
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
