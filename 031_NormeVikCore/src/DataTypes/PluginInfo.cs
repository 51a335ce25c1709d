/*
 * Maps an XML document whose PluginInfo root has no namespace onto two elements, LegacyPlugin and
 * PluginVersion.
 */
using System.Xml.Serialization;

namespace NormeVik.Core.DataTypes
{
    [XmlRoot(ElementName = "PluginInfo", Namespace = null)]
    public class PluginInfo
    {
        [XmlElement("LegacyPlugin")]
        public bool LegacyPlugin { get; set; }

        [XmlElement("PluginVersion")]
        public string PluginVersion { get; set; }
    }
}
