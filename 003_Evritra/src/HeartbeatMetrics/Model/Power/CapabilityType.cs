/*
 * Power feature bit flags, plus string constants with the same names. CapabilityType gives each
 * feature one bit, from PowerControlFeature = 1 to DispatcherV4 = 64, so any mix of features fits
 * in one value. For example, ITS4 with DispatcherV3 is 4 | 32 = 36, which XmlSerializer writes as
 * both names separated by a space.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace HeartbeatMetrics.Model.Power
{
    [Flags]
    public enum CapabilityType
    {
        [XmlEnum("None")]
        None = 0,

        [XmlEnum("PowerControlFeature")]
        PowerControlFeature = 1 << 0,

        [XmlEnum("ITS3")]
        ITS3 = 1 << 1,

        [XmlEnum("ITS4")]
        ITS4 = 1 << 2,

        [XmlEnum("ITS5")]
        ITS5 = 1 << 3,

        [XmlEnum("DispatcherV2")]
        DispatcherV2 = 1 << 4,

        [XmlEnum("DispatcherV3")]
        DispatcherV3 = 1 << 5,

        [XmlEnum("DispatcherV4")]
        DispatcherV4 = 1 << 6,
    }
}

namespace HeartbeatMetrics.Model.Power
{
    /// <summary>
    /// Each constant repeats the XmlEnum text of the like-named member above.
    /// </summary>
    [ExcludeFromCodeCoverage]
    static class CapabilityConstString
    {
        public const string None = "None";
        public const string PowerControlFeature = "PowerControlFeature";
        public const string ITS3 = "ITS3";
        public const string ITS4 = "ITS4";
        public const string ITS5 = "ITS5";
        public const string DispatcherV2 = "DispatcherV2";
        public const string DispatcherV3 = "DispatcherV3";
        public const string DispatcherV4 = "DispatcherV4";
    }
}
