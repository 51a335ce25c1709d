using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// Class that represents the structure of the DoScanRequest
    /// </summary>
    [JsonObject]
    public class DoScanRequest : Serialization<DoScanRequest>
    {
        /// <summary>
        /// List of scan requests for tool list and module list
        /// </summary>
        [JsonProperty(PropertyName = "requests")]
        public List<ScanRequest> Requests { get; set; } = new List<ScanRequest>();

        /// <summary>
        /// List of categories that need to be scanned
        /// </summary>
        [JsonProperty(PropertyName = "categories")]
        public List<CategoryInformation> CategoryInformation { get; set; } = new List<CategoryInformation>();

        /// <summary>
        /// List of localized items that need to be provided
        /// </summary>
        [JsonProperty(PropertyName = "localizedItems")]
        public List<LocalizedItem> LocalizedItems { get; set; } = new List<LocalizedItem>();
    }
}
