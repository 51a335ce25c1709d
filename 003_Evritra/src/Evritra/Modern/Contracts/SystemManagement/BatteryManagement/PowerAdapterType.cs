/*
 * Adapter kinds, Legacy 0 and Usb 1, in the reverse order of ACAdapterTypeType.
 */
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.SystemManagement.BatteryManagement
{
    public enum PowerAdapterType
    {
        [JsonProperty("legacy")]
        Legacy,

        [JsonProperty("usb")]
        Usb
    }
}
