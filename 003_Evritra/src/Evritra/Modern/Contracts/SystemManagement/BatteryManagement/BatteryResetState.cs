/*
 * Battery reset states with camel-case JSON names, from PreDischarge 0 to Charged 3.
 */
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.SystemManagement.BatteryManagement
{
    public enum BatteryResetState
    {
        [JsonProperty("preDischarge")]
        PreDischarge,

        [JsonProperty("preCharge")]
        PreCharge,

        [JsonProperty("discharged")]
        Discharged,

        [JsonProperty("charged")]
        Charged
    }
}
