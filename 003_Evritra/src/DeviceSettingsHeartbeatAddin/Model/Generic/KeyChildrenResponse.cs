using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace DeviceSettingsHeartbeatAddin.Model.Generic
{
    /// <summary>
    /// The KeyChildrenResponse data strucuture
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class KeyChildrenResponse
    {
        /// <summary>
        /// Gets or sets the list of result value
        /// </summary>
        [JsonProperty("keyList")]
        public KeyList[] KeyList { get; set; }
    }
}
