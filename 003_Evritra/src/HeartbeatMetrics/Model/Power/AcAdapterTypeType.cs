/*
 * AC adapter type, Usb 0 and Legacy 1, in the reverse order of PowerAdapterType.
 */
using System.Xml.Serialization;

namespace HeartbeatMetrics.Model.Power
{
    public enum ACAdapterTypeType
    {
        [XmlEnum("Usb")]
        Usb,

        [XmlEnum("Legacy")]
        Legacy,
    }
}
