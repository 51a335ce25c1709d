/*
 * Describes one category's messaging preference as returned to a caller, using the same names for
 * JSON keys and XML attributes: id, setting value, policy flag and display texts.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace GenericMessagingAddin.PayloadTypes.Messaging
{
    public sealed class CategoryGetPreference : Serialization<CategoryGetPreference>
    {
        [JsonProperty("id")]
        [XmlAttribute(AttributeName = "id")]
        public string CategoryId { get; set; }

        [JsonProperty("settingValue")]
        [XmlAttribute(AttributeName = "settingValue")]
        public Preference Value { get; set; }

        /// <summary>
        /// False when the key or attribute is absent.
        /// </summary>
        [JsonProperty("isPolicyManaged")]
        [XmlAttribute(AttributeName = "isPolicyManaged")]
        public bool IsManaged { get; set; }

        [JsonProperty("displayName")]
        [XmlAttribute(AttributeName = "displayName")]
        public string DisplayName { get; set; }

        [JsonProperty("displayDescription")]
        [XmlAttribute(AttributeName = "displayDescription")]
        public string DisplayDescription { get; set; }
    }
}
