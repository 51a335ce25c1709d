/*
 * JSON reply whose body carries two tokens, read from the uad and ud keys; a key missing from the
 * reply leaves its property null.
 */
using Newtonsoft.Json;

namespace Evritra.Account.SSO.Models
{
    internal class GetUADResponse : SSOBaseResponse
    {
        [JsonProperty(PropertyName = "body")]
        public GetUADResponseBody Body { get; internal set; }
    }

    internal class GetUADResponseBody
    {
        [JsonProperty(PropertyName = "uad")]
        public string UADToken { get; internal set; }

        [JsonProperty(PropertyName = "ud")]
        public string UDToken { get; internal set; }
    }
}
