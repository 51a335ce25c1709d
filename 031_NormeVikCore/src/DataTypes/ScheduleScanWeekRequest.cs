/*
 * Create request that also requires a day of week; deserialization fails without that key.
 */
using NormeVik.Core.Enums;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    [JsonObject]
    public class ScheduleScanWeekRequest : CreateScheduleScanRequest
    {
        [JsonProperty("dayOfWeek"), JsonRequired]
        public ScheduleScanDaysOfWeek DayOfWeek { get; set; }
    }
}
