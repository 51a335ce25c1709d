using Newtonsoft.Json;
using Evritra.VantageService.Utilities.SerializeUtil;
using System.Diagnostics.CodeAnalysis;

namespace DeviceSettingsHeartbeatAddin.Model.ZeroTouch
{
    /// <summary>
    /// Represents the structure of the response to be given to  UWP
    /// </summary>
    [ExcludeFromCodeCoverage]
    [JsonObject]
    public class InternalResponse : Serialization<InternalResponse>
    {
        /// <summary>
        /// The key names here must match what the caller reads, so keep them as they are.
        /// </summary>
        [JsonProperty("ErrorCode")]
        public int ErrorCode;

        [JsonProperty("ErrorDesc")]
        public string ErrorDesc;

        /// <summary>
        /// The payload is passed back as a raw string, left for the caller to parse.
        /// </summary>
        [JsonProperty("Payload")]
        public string Payload;
    }
}
