using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Runtime.Serialization;

namespace NormeVik.Core.Enums
{
    /// <summary>
    /// Enum that contains the custom keys for complementary information.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ComplementaryInformationKeys
    {
        /// <summary>
        /// Serializable value for ComplementaryInformationKeys.BatteryHealth.
        /// </summary>
        [EnumMember(Value = "BATTERY_HEALTH")]
        BatteryHealth,

        // The second spellings carry no EnumMember: Json.NET refuses a repeated one.
        BatteryCapacity = BatteryHealth
    }

    /// <summary>
    /// Enum that represents the possible values for the complementary information at level 2. Only supports two level of dictionary indexes.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ComplementaryInformationEntryKeys
    {
        // Json.NET writes a value two members share by the member its binary search over the
        // value-sorted members lands on (the second here, the first of the next pair): this order.
        BatteryHealth = BatteryCapacity,

        /// <summary>
        /// Serializable value for ComplementaryInformationEntryKeys.BatteryCapacity.
        /// </summary>
        [EnumMember(Value = "capacity")]
        BatteryCapacity = 0,

        /// <summary>
        /// Serializable value for ComplementaryInformationEntryKeys.BatteryDegraded.
        /// </summary>
        [EnumMember(Value = "degraded")]
        BatteryDegraded,

        IsBatteryDegraded = BatteryDegraded
    }
}
