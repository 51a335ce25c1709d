using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace DraveNix.PayloadTypes
{
    /// <summary>
    /// erroid
    /// </summary>
    public class ErrorID : Serialization<ErrorID>
    {
        /// <summary>
        /// Error Code
        /// </summary>
        [JsonProperty("errorId")]
        public string ErrorId { get; set; }
    }
}
