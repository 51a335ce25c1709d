/*
 * Describes one rollout entry of a subscription, such as a service or add-in, read from XML
 * attributes. Each entry carries a version, hashes, a file, a rollback flag and patch packages.
 * The percent attribute is normalized on read into the nullable Percent, and VersionNum turns the
 * version string into a comparable Version.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;
using GarneVel.ConfigService.ConfigService.Entity;
using Evritra.VantageService.Utilities.Addin;
using Newtonsoft.Json;

namespace GarneVel.ConfigService.ConfigService.Entity
{
    public class AbRollOutComponent : FilterAble
    {
        [XmlAttribute("name")] public string Name { get; set; }
        [XmlAttribute("runAs")] public RunAs RunAs { get; set; }

        [XmlAttribute("version")]
        public string Version { get; set; }

        [XmlAttribute("percent")]
        public string PercentAttrib
        {
            // A null Percent yields null, so the attribute is left out; 12.5 is written as
            // "12.500".
            get => Percent?.ToString("F3", CultureInfo.InvariantCulture);
            // Clamps to 0..100 and floors to three decimals, so "12.34567" becomes 12.345 and
            // "150" becomes 100; unparsable or missing text sets null.
            set
            {
                if (float.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var percent))
                {
                    Percent = percent < 0 ? 0 : percent > 100 ? 100 : (float)(Math.Floor(percent * 1000) / 1000);
                }
                else
                {
                    Percent = null;
                }
            }
        }

        [XmlIgnore] public float? Percent { get; set; }

        [XmlAttribute("forceRollback")]
        public bool IsRollback { get; set; }

        [XmlAttribute("hash")]
        public string Hash { get; set; }

        [XmlAttribute("file")]
        public string File { get; set; }

        [XmlAttribute("manifestHash")]
        public string ManifestHash { get; set; }

        [XmlAttribute("licenseHash")]
        public string LicenseHash { get; set; }

        [XmlAttribute("fromSecondaryServer")]
        public bool FromSecondaryServer { get; set; }

        [XmlArray("PatchPackages")]
        [XmlArrayItem("patchPackage")]
        public DeltaPackage[] DeltaPackages { get; set; }

        [XmlIgnore]
        public Version VersionNum => new Version(Version ?? "0.0.0.0");
    }
}
