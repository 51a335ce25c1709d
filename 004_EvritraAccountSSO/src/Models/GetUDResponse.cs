/*
 * JSON reply whose body carries a single token under the ud key, beside the shared status fields.
 */
using Newtonsoft.Json;

namespace Evritra.Account.SSO.Models
{
    internal class GetUDResponse : SSOBaseResponse
    {
        [JsonProperty(PropertyName = "body")]
        public GetUDResponseBody Body { get; internal set; }
    }

    internal class GetUDResponseBody
    {
        [JsonProperty(PropertyName = "ud")]
        public string UDToken { get; internal set; }
    }
}
