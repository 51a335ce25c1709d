using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace DeviceSettingsHeartbeatAddin.Model.Generic
{
    /// <summary>
    /// The KeyChildrenRequest data structure
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class KeyChildrenRequest
    {
        /// <summary>
        /// Gets or sets the list of key value
        /// </summary>
        [JsonProperty("keyList")]
        public KeyList[] KeyList { get; set; }
    }
}
