/*
 * Lists three AC adapter modes and the exact text XmlSerializer writes for each.
 */
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.Power
{
    public enum AcAdapterModeType
    {
        [XmlEnum("None")]
        None,

        [XmlEnum("Limited")]
        Limited,

        [XmlEnum("Full")]
        Full
    }
}
