/*
 * Charge modes with lower-case JSON names. The order Normal, Quick, Storage gives Quick 1 and
 * Storage 2, swapped relative to BatteryChargeModeType.
 */
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.SystemManagement.BatteryManagement
{
    public enum BatteryChargeMode
    {
        [JsonProperty("normal")]
        Normal,

        [JsonProperty("quick")]
        Quick,

        [JsonProperty("storage")]
        Storage
    }
}
