/*
 * USB charging mode status, given both as string constants and as a flag set with matching XmlEnum
 * names. Both spell the no-support case "NotSupported" under the identifier None. For example,
 * AlwaysOnEnabled with OnOrSleepOnly is 1 | 4 = 5.
 */
using System;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    static class SupportedUSBChargingModeStatusConstString
    {
        public const string None = "NotSupported";
        public const string AlwaysOnEnabled = "AlwaysOnEnabled";
        public const string AlwaysOnDisabled = "AlwaysOnDisabled";
        public const string OnOrSleepOnly = "OnOrSleepOnly";
    }
}

namespace Evritra.Modern.Contracts.PowerProfile
{
    [Flags]
    public enum SupportedUSBChargingModeStatusType
    {
        /// <summary>
        /// The value zero is written and read as "NotSupported", not as "None".
        /// </summary>
        [XmlEnum(Name = "NotSupported")]
        None = 0,

        [XmlEnum(Name = "AlwaysOnEnabled")]
        AlwaysOnEnabled = 1 << 0,

        [XmlEnum(Name = "AlwaysOnDisabled")]
        AlwaysOnDisabled = 1 << 1,

        [XmlEnum(Name = "OnOrSleepOnly")]
        OnOrSleepOnly = 1 << 2
    }
}
