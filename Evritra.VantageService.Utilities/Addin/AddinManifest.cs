using System.Xml.Serialization;
using Evritra.VantageService.Utilities.SerializeUtil;

namespace Evritra.VantageService.Utilities.Addin
{
    /// <summary>
    /// How an addin's host process runs.
    /// </summary>
    public enum RunAs
    {
        [XmlEnum("system")] System,
        [XmlEnum("user")] User,
    }

    /// <summary>
    /// A patch from an installed version to a component's new version.
    /// </summary>
    public class DeltaPackage
    {
        [XmlAttribute("fromVersion")] public string FromVersion { get; set; }
        [XmlAttribute("file")] public string File { get; set; }
        [XmlAttribute("hash")] public string Hash { get; set; }
    }

    /// <summary>
    /// A component (the service or an addin) selected for an update.
    /// </summary>
    public class UpdateComponent
    {
        [XmlAttribute("name")] public string Name { get; set; }
        [XmlAttribute("version")] public string Version { get; set; }
        [XmlAttribute("file")] public string File { get; set; }
        [XmlAttribute("hash")] public string Hash { get; set; }
        [XmlAttribute("forceRollback")] public bool IsRollback { get; set; }
        [XmlAttribute("fromSecondaryServer")] public bool FromSecondaryServer { get; set; }
        [XmlAttribute("licenseHash")] public string LicenseHash { get; set; }
        [XmlAttribute("manifestHash")] public string ManifestHash { get; set; }

        [XmlArray("PatchPackages")]
        [XmlArrayItem("patchPackage")]
        public DeltaPackage[] DeltaPackages { get; set; }
    }

    /// <summary>
    /// &lt;AddinRootFolder&gt;\&lt;Name&gt;\AddinManifest.xml, the installed addin's record; the attribute
    /// names are those of the cloud config's component entries.
    /// </summary>
    [XmlRoot("Addin")]
    public class AddinManifest : UpdateComponent
    {
        [XmlAttribute("runAs")] public RunAs RunAs { get; set; }

        public static AddinManifest FromXml(string xml) => Serialization<AddinManifest>.FromXml(xml);
    }

    /// <summary>
    /// &lt;ServiceConfigRoot&gt;\subscription.xml: addins a developer subscribes this machine to.
    /// </summary>
    [XmlRoot("Subscription")]
    public class VantageSubscription : Serialization<VantageSubscription>
    {
        [XmlArray("Addins")]
        [XmlArrayItem("Addin")]
        public AddinManifest[] Addins { get; set; }
    }
}
