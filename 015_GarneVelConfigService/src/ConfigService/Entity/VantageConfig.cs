/*
 * Root of the config XML, holding supported apps, per-app subscriptions and settings, each entry
 * with its own filter. The service treats a config whose SupportedApps list is missing or empty as
 * invalid.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Evritra.VantageService.Utilities.SerializeUtil;

namespace GarneVel.ConfigService.ConfigService.Entity
{
    public class VantageConfig : Serialization<VantageConfig>
    {
        [XmlArray("SupportedApps")]
        [XmlArrayItem("SupportedApp")]
        public List<AssociatedApp> SupportedApps { get; set; }

        [XmlArray("Subscriptions")]
        [XmlArrayItem("Subscription")]
        public List<ServiceSubscription> Subscriptions { get; set; }

        [XmlArray("Settings")]
        [XmlArrayItem("Setting")]
        public List<Setting> Settings { get; set; }
    }
}
