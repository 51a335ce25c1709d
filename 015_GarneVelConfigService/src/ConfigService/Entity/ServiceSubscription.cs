/*
 * Lists the services and add-ins offered as rollout components for one associated app id, read
 * from a Subscription element with Services and Addins lists.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GarneVel.ConfigService.ConfigService.Entity
{
    public class ServiceSubscription : Serialization<ServiceSubscription>
    {
        [XmlAttribute("associatedApp")]
        public string AssociatedApp { get; set; }

        [XmlArray("Services")]
        [XmlArrayItem("Service")]
        public List<AbRollOutComponent> Services { get; set; }

        [XmlArray("Addins")]
        [XmlArrayItem("Addin")]
        public List<AbRollOutComponent> Addins { get; set; }
    }
}
