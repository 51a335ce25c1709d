/*
 * Lists the ITS modes; most XML names differ from the member names, for example MmcCool is written
 * as MMC_Cool.
 */
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.Power
{
    public enum ItsModeType
    {
        [XmlEnum("None")]
        None,

        [XmlEnum("ITS_Auto")]
        ItsAuto,

        [XmlEnum("MMC_Cool")]
        MmcCool,

        [XmlEnum("MMC_Performance")]
        MmcPerformance,

        [XmlEnum("MMC_Geek")]
        MmcGeek,
    }
}
