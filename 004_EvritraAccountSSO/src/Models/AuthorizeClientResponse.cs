/*
 * JSON shape of an authorize-client reply: the shared status fields plus a body holding
 * responseURL, sessionId and dId. Json.NET can fill the internal setters because each property
 * carries JsonProperty.
 */
using Newtonsoft.Json;

namespace Evritra.Account.SSO.Models
{
    internal class AuthorizeClientResponse : SSOBaseResponse
    {
        [JsonProperty(PropertyName = "body")]
        public AuthorizeClientResponseBody Body { get; internal set; }
    }

    internal class AuthorizeClientResponseBody
    {
        [JsonProperty(PropertyName = "responseURL")]
        public string ResponseURL { get; internal set; }

        [JsonProperty(PropertyName = "sessionId")]
        public string SessionId { get; internal set; }

        [JsonProperty(PropertyName = "dId")]
        public string DId { get; set; }
    }
}
