/*
 * AC adapter mode written as "None", "Limited" or "Full", numbered 0 to 2.
 */
using System.Xml.Serialization;

namespace HeartbeatMetrics.Model.Power
{
    public enum ACAdapterModeType
    {
        [XmlEnum("None")]
        None,

        [XmlEnum("Limited")]
        Limited,

        [XmlEnum("Full")]
        Full
    }
}
