/*
 * Declares a rollout percentage, serialized as the XML attribute "percent".
 */
using System.Xml.Serialization;

namespace GarneVel.ConfigService.ConfigService.Entity
{
    public interface IRollAble
    {
        [XmlAttribute(AttributeName = "percent")]
        int Percent { get; set; }
    }
}
