/*
 * Describes an existing schedule by extending the create request with day of week, day of month
 * and month of year. All three are nullable and not required.
 */
using NormeVik.Core.Enums;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    [JsonObject]
    public class ScheduleScanInformation : CreateScheduleScanRequest
    {
        [JsonProperty("dayOfWeek")]
        public ScheduleScanDaysOfWeek? DayOfWeek { get; set; }

        [JsonProperty("dayOfMonth")]
        public int? DayOfMonth { get; set; }

        [JsonProperty("monthOfYear")]
        public ScheduleScanMonthsOfYear? MonthOfYear { get; set; }
    }
}
