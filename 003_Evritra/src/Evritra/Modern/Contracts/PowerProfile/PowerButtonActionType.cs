/*
 * Power button actions numbered 0 to 4 from DoNothing. Each XmlEnum name equals both the member
 * name and the matching PowerButtonActionString constant.
 */
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    public enum PowerButtonActionType
    {
        [XmlEnum(Name = "DoNothing")]
        DoNothing,

        [XmlEnum(Name = "Sleep")]
        Sleep,

        [XmlEnum(Name = "Hibernate")]
        Hibernate,

        [XmlEnum(Name = "Shutdown")]
        Shutdown,

        [XmlEnum(Name = "PowerOffDisplay")]
        PowerOffDisplay
    }
}
