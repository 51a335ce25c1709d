/*
 * Base for the schedule-scan requests, carrying the schedule type, which JsonRequired makes
 * mandatory when deserializing.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using NormeVik.Core.Enums;
using Newtonsoft.Json;

namespace NormeVik.Core.DataTypes
{
    [JsonObject]
    public  class ScheduleScanBaseRequest : Serialization<ScheduleScanBaseRequest>
    {
        [JsonProperty("scheduleType"), JsonRequired]
        public ScheduleType ScheduleType { get; set; }
    }
}
