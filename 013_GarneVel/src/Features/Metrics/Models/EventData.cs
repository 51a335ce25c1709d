/*
 * JSON model for one event entry in a payload. Only e_name is required. Count and Priority
 * serialize as 0 when unset, and Data is any object, serialized as Newtonsoft finds it.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace Features.Metrics.Models
{
    class EventData
    {
        [JsonProperty(PropertyName = "e_name", Required = Required.Always)]
        public string EventName { get; set; }

        [JsonProperty(PropertyName = "e_cnt")]
        public int Count { get; set; }

        [JsonProperty(PropertyName = "e_prty")]
        public int Priority { get; set; }

        [JsonProperty(PropertyName = "e_time")]
        public string OccuranceDate { get; set; }

        [JsonProperty(PropertyName = "e_data")]
        public object Data { get; set; }
    }
}
