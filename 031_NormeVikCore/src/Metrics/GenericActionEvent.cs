/*
 * Defines the JSON shape of a generic action telemetry event, with a nested block for creation
 * time, OS version and add-in version. The JsonProperty names fix the payload keys, so renaming a
 * C# property leaves the JSON unchanged.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace NormeVik.Core.Metrics
{
     [JsonObject]
    public class GenericActionEvent : Serialization<GenericActionEvent>
    {
        [JsonProperty("TaskName")] public string TaskName { get; set; }
        [JsonProperty("Type")]  public string Type { get;  set; }
        [JsonProperty("GeneralInfo")] public GenericActionGeneralInfo GeneralInfo { get; set; }
        [JsonProperty("Data")] public string Data { get; set; }
    }

    [JsonObject]
    public class GenericActionGeneralInfo : Serialization<GenericActionGeneralInfo>
    {
        /// <summary>
        /// Filled by EventFactory with a UTC timestamp in round-trip "O" form, stored as text and
        /// not as a date type.
        /// </summary>
        [JsonProperty("CreationDate")] public string CreationDate { get; set; }
        [JsonProperty("OsVersion")] public string OsVersion { get; set; }
        [JsonProperty("AddinVersion")] public string AddinVersion { get; set; }
    }
}
