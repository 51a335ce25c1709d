/*
 * Request to create a scheduled scan, adding frequency, execution time and period of day to the
 * schedule type. JsonRequired makes deserialization fail when any of these keys is missing.
 */
using NormeVik.Core.Enums;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    [JsonObject]
    public class CreateScheduleScanRequest : ScheduleScanBaseRequest
    {
        [JsonProperty("intervalFrequency"), JsonRequired]
        public ScheduleScanIntervalFrequency IntervalFrequency { get; set; }

        [JsonProperty("executionTime"), JsonRequired]
        public string ExecutionTime { get; set; }

        [JsonProperty("periodOfDay"), JsonRequired]
        public ScheduleScanTimeOfDay PeriodOfDay { get; set; }
    }
}
