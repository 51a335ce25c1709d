/*
 * A supported app entry with an id and friendly name, filterable like other config entries.
 */
using System.Xml.Serialization;

namespace GarneVel.ConfigService.ConfigService.Entity
{
    public class AssociatedApp : FilterAble
    {
        [XmlAttribute("id")] public string Id { get; set; }
        [XmlAttribute("friendlyName")] public string FriendlyName { get; set; }
    }
}
