using System;
using System.Collections.Generic;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace Evritra.VantageService.Utilities.Contract
{
    /// <summary>
    /// The reply to a Request, and each progress message, as one JSON object. ErrorCode 0 is
    /// success; 404 an unknown contract or command, 403 an untrusted caller, 499 cancelled.
    /// </summary>
    [JsonObject("response")]
    public sealed class Response : Serialization<Response>
    {
        [JsonProperty("type")]
        public ResponseType Type { get; set; }

        [Obsolete("Percentage is deprecated, Only for SUPlugin in the time being.")]
        [JsonProperty("percentage")]
        public int Percentage { get; set; }

        [JsonProperty("errorcode")]
        public int ErrorCode { get; set; }

        [JsonProperty("errordesc")]
        public string ErrorDesc { get; set; }

        [JsonProperty("payload")]
        public string Payload { get; set; }

        /// <summary>
        /// Milliseconds spent per stage ("addin", "addinhost", "service", "shell").
        /// </summary>
        [JsonProperty("performance", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, string> Performance { get; set; }

        public void SetPerformanceData(string key, string value)
        {
            Performance ??= new Dictionary<string, string>();
            Performance[key] = value;
        }
    }
}
