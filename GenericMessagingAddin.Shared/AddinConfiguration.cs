using System;
using System.Xml.Serialization;

namespace GenericMessagingAddin.Shared
{
    /// <summary>
    /// The signed config.xml the addin downloads: cloud addresses and keys, message categories with their session
    /// limits, revoked messages, queue padding and localized category texts.
    /// </summary>
    [XmlRoot("AddinConfiguration")]
    public class AddinConfiguration
    {
        public CloudConfiguration CloudConfiguration { get; set; }

        public Configuration Configuration { get; set; }

        [XmlArray("CategoryList"), XmlArrayItem("Category")]
        public Category[] CategoryList { get; set; }

        [XmlArray("RevokedItemList"), XmlArrayItem("Item")]
        public Item[] RevokedItemList { get; set; }

        [XmlArray("LocalizationList"), XmlArrayItem("Text")]
        public Text[] LocalizationList { get; set; }
    }

    public class CloudConfiguration
    {
        /// <summary>Base64 public key (ECC public blob) the CMS digests are signed with.</summary>
        public string MessagePublicKey { get; set; }

        [XmlArray("CmsDigests"), XmlArrayItem("Digest")]
        public Digest[] CmsDigests { get; set; }

        public UpeUrl UpeUrl { get; set; }

        [XmlArray("PublicKeyList"), XmlArrayItem("PublicKey")]
        public PublicKey[] PublicKeyList { get; set; }
    }

    public class Digest
    {
        [XmlAttribute]
        public string Name { get; set; }
    }

    public class UpeUrl
    {
        /// <summary>Comma-separated country codes served by UpeLocation; empty means every country.</summary>
        [XmlAttribute]
        public string Country { get; set; }

        [XmlAttribute("UpeLocation")]
        public string Location { get; set; }

        [XmlIgnore]
        public Uri UpeLocation => string.IsNullOrEmpty(Location) ? null : new Uri(Location);
    }

    public class PublicKey
    {
        [XmlAttribute]
        public string KeyValue { get; set; }
    }

    public class Configuration
    {
        [XmlAttribute]
        public string QueuePaddingTimespan { get; set; }

        [XmlAttribute]
        public string ScheduleMessagePaddingTimeSpan { get; set; }
    }

    /// <summary>A message category; the session values are timespans written d:h:mm:ss.</summary>
    public class Category
    {
        [XmlAttribute]
        public string CategoryId { get; set; }

        [XmlAttribute]
        public string SessionDuration { get; set; }

        [XmlAttribute]
        public string SessionSpacing { get; set; }

        [XmlAttribute]
        public string PerSession { get; set; }
    }

    public class Item
    {
        [XmlAttribute]
        public string ItemId { get; set; }
    }

    public class Text
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public string AppId { get; set; }

        [XmlAttribute]
        public string Lang { get; set; }

        [XmlAttribute]
        public string Data { get; set; }
    }
}
