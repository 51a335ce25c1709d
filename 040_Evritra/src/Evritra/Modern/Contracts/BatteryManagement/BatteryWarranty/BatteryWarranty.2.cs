/*
 * Declares two enums for battery warranty data; each member carries a JsonProperty attribute with
 * a lowercase or abbreviated name.
 */
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.BatteryManagement.BatteryWarranty
{
    public enum MachineType
    {
        [JsonProperty("commercial")]
        Commercial,

        [JsonProperty("consumer")]
        Consumer,

        [JsonProperty("smb")]
        SMB
    }

    public enum WarrantyStatus
    {
        [JsonProperty("active")]
        Active,

        [JsonProperty("OOW")]
        OOW
    }
}
