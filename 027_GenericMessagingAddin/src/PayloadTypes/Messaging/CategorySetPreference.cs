/*
 * Carries the category id and new setting value sent when changing one category's preference,
 * without the display and policy fields of CategoryGetPreference.
 */
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace GenericMessagingAddin.PayloadTypes.Messaging
{
    public sealed class CategorySetPreference : Serialization<CategorySetPreference>
    {
        [JsonProperty("id")]
        [XmlAttribute(AttributeName = "id")]
        public string CategoryId { get; set; }

        [JsonProperty("settingValue")]
        [XmlAttribute(AttributeName = "settingValue")]
        public Preference Value { get; set; }
    }
}
