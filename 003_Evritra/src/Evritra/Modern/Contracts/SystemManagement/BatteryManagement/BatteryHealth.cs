/*
 * Battery health levels with camel-case JSON names. Their order and values, 0 to 5, match
 * BatteryHealthStatusType.
 */
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.SystemManagement.BatteryManagement
{
    public enum BatteryHealth
    {
        [JsonProperty("green")]
        Green,

        [JsonProperty("yellow")]
        Yellow,

        [JsonProperty("red")]
        Red,

        [JsonProperty("invalid")]
        Invalid,

        [JsonProperty("notInstalled")]
        NotInstalled,

        [JsonProperty("error")]
        Error
    }
}
