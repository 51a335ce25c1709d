/*
 * Yes/No choice written as "No" (0) and "Yes" (1).
 */
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    public enum YesNoType
    {
        [XmlEnum(Name = "No")]
        No,
        [XmlEnum(Name = "Yes")]
        Yes,
    }
}
