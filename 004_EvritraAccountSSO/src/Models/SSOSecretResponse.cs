/*
 * JSON reply holding a value and a randomnumber, both read as strings.
 */
using Newtonsoft.Json;

namespace Evritra.Account.SSO.Models
{
    internal class SSOSecretResponse
    {
        [JsonProperty(PropertyName = "value")]
        public string value { get; internal set; }

        [JsonProperty(PropertyName = "randomnumber")]
        public string randomnumber { get; internal set; }
    }
}
