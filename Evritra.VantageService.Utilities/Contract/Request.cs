using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace Evritra.VantageService.Utilities.Contract
{
    /// <summary>
    /// A contract request as it travels over the RPC channel: one JSON object.
    /// </summary>
    [JsonObject("request")]
    public sealed class Request : Serialization<Request>
    {
        [JsonProperty("contract")]
        public string Contract { get; set; }

        [JsonProperty("command")]
        public string Command { get; set; }

        [JsonProperty("payload")]
        public string Payload { get; set; }

        /// <summary>
        /// Set by the service; the addin host names the request's cancel event after it.
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("clientid")]
        public string ClientId { get; set; }

        [JsonProperty("callerpid")]
        public uint CallerPid { get; set; }
    }
}
