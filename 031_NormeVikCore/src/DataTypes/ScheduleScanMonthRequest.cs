/*
 * Create request that also requires a day of month and a month of year; deserialization fails if
 * either key is missing.
 */
using NormeVik.Core.Enums;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    [JsonObject]
    public class ScheduleScanMonthRequest : CreateScheduleScanRequest
    {
        [JsonProperty("dayOfMonth"), JsonRequired]
        public int DayOfMonth { get; set; }

        [JsonProperty("monthOfYear"), JsonRequired]
        public ScheduleScanMonthsOfYear MonthOfYear { get; set; }
    }
}
