using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    /// <summary>
    /// UserDefined is 0 and therefore the default. SystemDefined is last, at 6.
    /// </summary>
    public enum PreDefinedIdType
    {
        [XmlEnum(Name = "UserDefined")]
        UserDefined,

        [XmlEnum(Name = "Presentation")]
        Presentation,

        [XmlEnum(Name = "EnergySaving")]
        EnergySaving,

        [XmlEnum(Name = "VideoPlayback")]
        VideoPlayback,

        [XmlEnum(Name = "SourceOptimized")]
        SourceOptimized,

        [XmlEnum(Name = "MaxPerformance")]
        MaxPerformance,

        /// <summary>
        /// Use this at UI for reset the value to system default.
        /// </summary>
        [XmlEnum(Name = "SystemDefined")]
        SystemDefined
    }
}
