/*
 * ITS mode with XmlEnum names equal to identifiers. The auto mode is "ITS_Auto" here but
 * "MMC_Auto" in SupportedMMCModeType.
 */
using System.Xml.Serialization;

namespace HeartbeatMetrics.Model.Power
{
    public enum ITSModeType
    {
        [XmlEnum("None")]
        None,

        [XmlEnum("ITS_Auto")]
        ITS_Auto,

        [XmlEnum("MMC_Cool")]
        MMC_Cool,

        [XmlEnum("MMC_Performance")]
        MMC_Performance,

        [XmlEnum("MMC_Geek")]
        MMC_Geek,
    }
}
