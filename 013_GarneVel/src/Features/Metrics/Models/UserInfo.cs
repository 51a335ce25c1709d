/*
 * JSON model for the user block; both fields are optional in JSON, but LudpEvent.IsValid rejects a
 * payload whose UserID is blank.
 */
using Newtonsoft.Json;

namespace Features.Metrics.Models
{
    class UserInfo
    {
        public UserInfo()
        {

        }
        public UserInfo(string userId)
        {
            UserID = userId;
        }

        [JsonProperty(PropertyName = "u_uid")]
        public string UserID { get; set; }

        [JsonProperty(PropertyName = "u_lid")]
        public string EvritraID { get; set; }
    }
}
