/*
 * JSON error envelope: one error object with message, code and timestamp. Timestamp is nullable,
 * so a reply without it deserializes with null there.
 */
using System;
using Newtonsoft.Json;

namespace Evritra.Account.SSO.Models
{
    internal class ResponseErrorJson
    {
        [JsonProperty(PropertyName = "error")]
        public ErrorCodeEx Error { get; internal set; }
    }

    internal class ErrorCodeEx
    {
        [JsonProperty(PropertyName = "message")]
        public string Message { get; internal set; }

        [JsonProperty(PropertyName = "code")]
        public string Code { get; internal set; }

        [JsonProperty(PropertyName = "timestamp")]
        public DateTime? Timestamp { get; internal set; }
    }
}
