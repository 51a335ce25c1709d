using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace DraveNix.PayloadTypes
{
    /// <summary>
    /// OTP request Response
    /// </summary>
    public class SmartLockResponse : Serialization<SmartLockResponse>
    {
        /// <summary>
        /// Gets or sets status for result of otp/session-hook request
        /// </summary>
        [JsonProperty("state")]
        public string State { get; set; }

        /// <summary>
        /// Gets or sets account email
        /// </summary>
        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets HTTP Status for OTP/session-hook request
        /// </summary>
        [JsonProperty("httpStatus")]
        public string HttpStatus { get; set; }

        /// <summary>
        /// Gets or sets error code for OTP/session-hook request
        /// </summary>
        [JsonProperty("errorId")]
        public string ErrorId { get; set; }
    }
}
