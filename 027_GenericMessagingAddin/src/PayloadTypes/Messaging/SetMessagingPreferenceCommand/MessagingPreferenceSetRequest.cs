/*
 * Sends an application's new category preferences, each a category id and setting value, as JSON
 * or as a MessagingPreferenceSetRequest XML root.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace GenericMessagingAddin.PayloadTypes.Messaging.SetMessagingPreferenceCommand
{
    [XmlRoot(ElementName = "MessagingPreferenceSetRequest", Namespace = null)]
    public sealed class MessagingPreferenceSetRequest : Serialization<MessagingPreferenceSetRequest>
    {
        [JsonProperty("appId")]
        [XmlAttribute(AttributeName = "appId")]
        public string AppId { get; set; }

        /// <summary>
        /// Uses the CategoryList and Category element names of ApplicationPreference, but with the
        /// smaller CategorySetPreference entries.
        /// </summary>
        [JsonProperty("categoryList")]
        [XmlArray(ElementName = "CategoryList")]
        [XmlArrayItem(ElementName = "Category")]
        public CategorySetPreference[] CategoryList { get; set; }
    }
}
