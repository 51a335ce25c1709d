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

        [EnumMember(Value = "BATTERY_HEALTH")]
        BatteryCapacity = BatteryHealth
    }

    /// <summary>
    /// Enum that represents the possible values for the complementary information at level 2. Only supports two level of dictionary indexes.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ComplementaryInformationEntryKeys
    {
        /// <summary>
        /// Serializable value for ComplementaryInformationEntryKeys.BatteryCapacity.
        /// </summary>
        [EnumMember(Value = "capacity")]
        BatteryCapacity,

        /// <summary>
        /// Serializable value for ComplementaryInformationEntryKeys.BatteryDegraded.
        /// </summary>
        [EnumMember(Value = "degraded")]
        BatteryDegraded,

        [EnumMember(Value = "capacity")]
        BatteryHealth = BatteryCapacity,

        [EnumMember(Value = "degraded")]
        IsBatteryDegraded = BatteryDegraded
    }
}
