/*
 * Distinguishes USB adapters from legacy ones, each serialized to XML under its member name.
 */
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.Power
{
    public enum AcAdapterTypeType
    {
        [XmlEnum("Usb")]
        Usb,

        [XmlEnum("Legacy")]
        Legacy
    }
}
