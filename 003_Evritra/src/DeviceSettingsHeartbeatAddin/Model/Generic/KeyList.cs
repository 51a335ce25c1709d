using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace DeviceSettingsHeartbeatAddin.Model.Generic
{
    /// <summary>
    /// The KeyList data structure
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class KeyList
    {
        /// <summary>
        /// Gets or sets the location of the registry key
        /// </summary>
        [JsonProperty("location")]
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets the list of keys that make up the children of the  Location key
        /// </summary>
        [JsonProperty("keyChildren")]
        public KeyChild[] KeyChildren { get; set; }
    }
}
