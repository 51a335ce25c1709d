/*
 * MMC mode flags where no member uses the value 4, so MMC_Performance is 8 and MMC_Geek is 16. For
 * example, Cool with Geek is 2 | 16 = 18.
 */
using System;
using System.Xml.Serialization;

namespace HeartbeatMetrics.Model.Power
{
    [Flags]
    public enum SupportedMMCModeType
    {
        [XmlEnum("None")]
        None = 0,

        [XmlEnum("MMC_Auto")]
        MMC_Auto = 1 << 0,

        [XmlEnum("MMC_Cool")]
        MMC_Cool = 1 << 1,

        [XmlEnum("MMC_Performance")]
        MMC_Performance = 1 << 3,

        [XmlEnum("MMC_Geek")]
        MMC_Geek = 1 << 4,
    }
}
