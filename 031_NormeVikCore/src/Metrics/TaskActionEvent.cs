/*
 * Defines the JSON shape of a task action telemetry event. Every field, including count and
 * duration, is a string, and EventFactory sets blank ones to null.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace NormeVik.Core.Metrics
{
     [JsonObject]
    public class TaskActionEvent : Serialization<TaskActionEvent>
    {
        [JsonProperty("TaskName")]  public string TaskName { get; set; }
        [JsonProperty("TaskCount")] public string TaskCount { get; set; }
        [JsonProperty("TaskParm")] public string TaskParm { get; set; }
        [JsonProperty("TaskDuration")] public string TaskDuration { get; set; }
        [JsonProperty("TaskResult")] public string TaskResult { get; set; }
    }
}
