/*
 * Groups one application's category preferences for the get response.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace GenericMessagingAddin.PayloadTypes.Messaging.GetMessagingPreferenceCommand
{
    [XmlRoot(ElementName = "ApplicationPreference", Namespace = null)]
    public sealed class ApplicationPreference : Serialization<ApplicationPreference>
    {
        [JsonProperty("appId")]
        [XmlAttribute(AttributeName = "appId")]
        public string AppId { get; set; }

        /// <summary>
        /// In XML the list is a CategoryList element holding one Category element per entry; in
        /// JSON it is a plain array.
        /// </summary>
        [JsonProperty("categoryList")]
        [XmlArray(ElementName = "CategoryList")]
        [XmlArrayItem(ElementName = "Category")]
        public CategoryGetPreference[] CategoryList { get; set; }
    }
}
