/*
 * Base JSON shape for one test group's outcome: its id, result code, result description and module
 * name. GroupResult and ScanLogGroupResult extend it with their own test lists.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    [JsonObject]
    public class BaseGroupResult : Serialization<BaseGroupResult>
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("resultCode")]
        public string ResultCode { get; set; }

        [JsonProperty("resultDescription")]
        public string ResultDescription { get; set; }

        [JsonProperty("moduleName")]
        public string ModuleName { get; set; }
    }
}
