using Newtonsoft.Json;
using System.Collections.Generic;
using Evritra.VantageService.Utilities.SerializeUtil;

using NormeVik.Core.Constants;
using NormeVik.Core.JsonObjects;

namespace NormeVik.Core.DataTypes.GetItemsToScan
{
    /// <summary>
    /// Request data type with information about the items to scan.
    /// </summary>
    [JsonObject]
    public class ItemsToScanRequestV3 : Serialization<ItemsToScanRequestV3>, IItemsToScanRequest
    {
        /// <summary>
        /// Test group for current scan
        /// </summary>
        [JsonProperty(PropertyName = "testGroup")]
        public TestType TestGroup { get; set; }

        /// <summary>
        /// A module test group list to scan
        /// </summary>
        [JsonProperty(PropertyName = "modules")]
        public ICollection<ModuleItemsToScan> Modules { get; set; }

        /// <summary>
        /// Two letter language code.
        /// </summary>
        [JsonProperty(PropertyName = "lang")]
        public string Language { get; set; }
    }
}
