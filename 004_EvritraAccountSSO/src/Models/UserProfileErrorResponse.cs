/*
 * JSON error envelope for profile requests: an error object with only a code and a nullable
 * timestamp, and no message field.
 */
using System;
using Newtonsoft.Json;

namespace Evritra.Account.SSO.Models
{
    internal class UserProfileErrorResponse
    {
        [JsonProperty(PropertyName = "error")]
        public ErrorCode Error { get; internal set; }
    }

    internal class ErrorCode
    {
        [JsonProperty(PropertyName = "code")]
        public string Code { get; internal set; }

        [JsonProperty(PropertyName = "timestamp")]
        public DateTime? Timestamp { get; internal set; }
    }
}
