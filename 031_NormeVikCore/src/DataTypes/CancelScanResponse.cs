using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// Class that represents the structure of the call to cancel a scan operation.
    /// </summary>
    [JsonObject]
    public class CancelScanResponse : Serialization<CancelScanResponse>
    {
        /// <summary>
        /// The Status of current Cancel operation
        /// </summary>
        [JsonProperty(PropertyName = "cancelStatus")]
        public string CancelStatus { get; set; }
        /// <summary>
        /// Final scan response
        /// </summary>
        [JsonProperty(PropertyName = "finalDoScanResponse")]
        public DoScanResponse FinalDoScanResponse { get; set; }
    }
}
