/*
 * Request body for setting display values: an XML root DisplaySettingsRequest in no namespace
 * whose one SettingList element, a type declared with the response classes, carries the Setting
 * entries, and is named SettingList in JSON too.
 */
using System.Xml.Serialization;
using Newtonsoft;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Evritra.Modern.Contracts.Display
{
    /// <summary>
    /// These strings equal the names XmlSerializer uses for SettingList, Setting and Setting's key,
    /// enabled and errorCode attributes.
    /// </summary>
    internal class DisplaySettingXMLConstant
    {
        public const string tagSettingList = "SettingList";
        public const string tagSetting = "Setting";
        public const string tagKey = "key";
        public const string tagEnabled = "enabled";
        public const string tagErrorCode = "errorCode";
}

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class DisplaySettingsRequest
    {
        [XmlElement("SettingList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [JsonProperty("SettingList")]
        public SettingList List { get; set; }
    }
}
