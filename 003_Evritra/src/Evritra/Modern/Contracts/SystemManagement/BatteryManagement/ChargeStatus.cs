/*
 * Charge statuses with camel-case JSON names. Because Online is absent, Error is 5 here, while
 * BatteryChargeStatusType.Error is 6.
 */
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.SystemManagement.BatteryManagement
{
    public enum ChargeStatus
    {
        [JsonProperty("noActivity")]
        NoActivity,

        [JsonProperty("charging")]
        Charging,

        [JsonProperty("discharging")]
        Discharging,

        [JsonProperty("dischargingWithAC")]
        DischargingWithAC,

        [JsonProperty("detached")]
        Detached,

        [JsonProperty("error")]
        Error
    }
}
