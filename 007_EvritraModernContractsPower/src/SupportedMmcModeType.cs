/*
 * Flag set of the MMC modes a device supports, so modes combine, for example MmcAuto | MmcCool
 * gives 0x03.
 */
using System;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.Power
{
    [Flags]
    public enum SupportedMmcModeType
    {
        [XmlEnum("None")]
        None = 0x00,

        [XmlEnum("MMC_Auto")]
        MmcAuto = 0x01,

        [XmlEnum("MMC_Cool")]
        MmcCool = 0x02,

        /// <summary>
        /// Bit 0x04 is skipped, so MmcPerformance takes 0x08.
        /// </summary>
        [XmlEnum("MMC_Performance")]
        MmcPerformance = 0x08,

        [XmlEnum("MMC_Geek")]
        MmcGeek = 0x10
    }
}
