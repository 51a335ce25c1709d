/*
 * Fields shared by the SSO JSON replies: status, tipMsg and extra, all kept as strings, status
 * included.
 */
using Newtonsoft.Json;

namespace Evritra.Account.SSO.Models
{
    internal class SSOBaseResponse
    {
        [JsonProperty(PropertyName = "status")]
        public string Status { get; internal set; }

        [JsonProperty(PropertyName = "tipMsg")]
        public string TipMessage { get; internal set; }

        [JsonProperty(PropertyName = "extra")]
        public string Extra { get; set; }

    }
}
