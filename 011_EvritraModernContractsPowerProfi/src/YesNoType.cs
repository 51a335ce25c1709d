/*
 * A two-valued XML enum where No is 0 and the default.
 */
namespace Evritra.Modern.Contracts.PowerProfile
{
    public enum YesNoType
    {
        [System.Xml.Serialization.XmlEnum(Name = @"No")]
        No,
        [System.Xml.Serialization.XmlEnum(Name = @"Yes")]
        Yes,
    }
}
