/*
 * Identifies one test to run by group, id and module name, with optional info entries that are
 * each a string dictionary. ScanRequest sends these in its test list.
 */
using System.Collections.Generic;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    [JsonObject]
    public sealed class TestRequest : Serialization<TestRequest>
    {
        [JsonProperty("groupId")]
        public string GroupId { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("moduleName")]
        public string ModuleName { get; set; }

        [JsonProperty("infos")]
        public List<Dictionary<string, string>> Infos { get; set; }
    }
}
