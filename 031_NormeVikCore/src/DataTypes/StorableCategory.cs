/*
 * Extends BaseStorableCategory with the scan response, serialized as "response".
 */
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    [JsonObject]
    public class StorableCategory : BaseStorableCategory
    {
        [JsonProperty(PropertyName = "response")]
        public ScanResponse Response { get; set; }
    }
}
