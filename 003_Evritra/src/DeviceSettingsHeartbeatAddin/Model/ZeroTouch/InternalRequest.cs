using Newtonsoft.Json;
using Evritra.VantageService.Utilities.SerializeUtil;
using System.Diagnostics.CodeAnalysis;

namespace DeviceSettingsHeartbeatAddin.Model.ZeroTouch
{
    /// <summary>
    /// Represents the structure of the request made by UWP
    /// </summary>
    [ExcludeFromCodeCoverage]
    [JsonObject]
    public class InternalRequest : Serialization<InternalRequest>
    {
        /// <summary>
        /// Serialized under the exact name "Command"; the caller reads this name, so it must not
        /// change.
        /// </summary>
        [JsonProperty("Command")]
        public string Command;

        /// <summary>
        /// The payload stays a raw string, to be parsed by whatever handles the command.
        /// </summary>
        [JsonProperty("Payload")]
        public string Payload;
    }
}
