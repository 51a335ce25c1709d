using Evritra.VantageService.Utilities.SerializeUtil;
using NormeVik.Core.DataTypes.GetItemsToScan;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// Lang, TestGroup and Modules narrow which items are returned for scanning.
    /// </summary>
    [JsonObject]
    public class ItemsToScanRequest : Serialization<ItemsToScanRequest>, IItemsToScanRequest
    {
        /// <summary>
        /// locale
        /// </summary>
        [JsonProperty("lang")]
        public string Lang { get; set; }

        /// <summary>
        /// The test group
        /// </summary>
        [JsonProperty("testGroup")]
        public TestType TestGroup { get; set; }
        /// <summary>
        /// Array of module names to include
        /// </summary>
        [JsonProperty("modules")]
        public string[] Modules { get; set; }
    }
}
