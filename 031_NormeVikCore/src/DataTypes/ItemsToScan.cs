using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace NormeVik.Core.DataTypes
{
    /// <summary>
    /// KeyValuePair Data
    /// </summary>
    [JsonObject]
    public struct KeyValuePair
    {
        /// <summary>
        /// Property Key
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// Property Value
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// KeyValuePair constructor
        /// </summary>
        /// <param name="key">Key Value</param>
        /// <param name="value">Value</param>
        public KeyValuePair(string key, string value)
        {
            // A struct constructor must assign every field. A default instance has both Key and
            // Value null.
            Key = key;
            Value = value;
        }
    }
    /// <summary>
    /// Response to GetItemsToScan Request
    /// </summary>
    [JsonObject]
    public class ItemsToScanResponse : Serialization<ItemsToScanResponse>
    {
        /// <summary>
        /// Flag indicating that UAC was denied.
        /// </summary>
        [JsonProperty(PropertyName = "isUacDenied")]
        public bool IsUacDenied { get; set; }

        /// <summary>
        /// Mapping from Tool guid to module name
        /// </summary>
        [JsonProperty(PropertyName = "mapContractNameList")]
        public List<KeyValuePair> MapContractName { get; set; } = new List<KeyValuePair>();

        /// <summary>
        /// List of item to scan response
        /// </summary>
        [JsonProperty(PropertyName = "categoryList")]
        public List<CategoryInformation> CategoryInformation { get; set; } = new List<CategoryInformation>();
    }
}
