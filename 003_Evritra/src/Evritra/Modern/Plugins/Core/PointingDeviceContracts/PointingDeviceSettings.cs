/*
 * Defines the XML and JSON shapes for pointing-device setting requests and responses, plus a
 * holder for a typed value. A request or response wraps one SettingList. Each Setting in it
 * carries a key attribute, its value as element text, and enabled and errorCode attributes.
 * XMLValue stores one value of a declared type and turns it back into a string.
 */
using Evritra.Multimedia.PayloadTypes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Evritra.Modern.Plugins.Core.PointingDeviceContracts
{
    /// <summary>
    /// Tag and attribute names as strings, matching the names given in the serialization attributes
    /// below; the class is internal to the assembly.
    /// </summary>
    class PointingDeviceXMLConstant
    {
        public const string tagSettingList = "SettingList";
        public const string tagSetting = "Setting";
        public const string tagKey = "key";
        public const string tagEnabled = "enabled";
        public const string tagErrorCode = "errorCode";
    }
    /// <summary>
    /// Request and response have the same shape. With no ElementName given, the XML root element
    /// takes the class name.
    /// </summary>
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class PointingDeviceRequest
    {
        [XmlElement("SettingList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [JsonProperty("SettingList")]
        public SettingList List { get; set; }
    }

    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class PointingDeviceResponse
    {
        [XmlElement("SettingList", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [JsonProperty("SettingList")]
        public SettingList List { get; set; }
    }
    [XmlType(AnonymousType = true)]
    public sealed class SettingList
    {
        /// <summary>
        /// Pre-creates Items so a new list serializes with no Setting children instead of null.
        /// </summary>
        public SettingList()
        {
            this.Items = new List<Setting>();
        }
        /// <summary>
        /// IsNullable lets a null entry be written as an element marked xsi:nil.
        /// </summary>
        [XmlElement("Setting", Form = System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable = true)]
		[JsonProperty("Setting")]
		public List<Setting> Items { get; set; }
    }

    [XmlType(AnonymousType = true)]
    public sealed class Setting
    {
        /// <summary>
        /// Empty strings instead of null make XmlSerializer write key="" rather than drop the
        /// attribute.
        /// </summary>
        public Setting()
        {
            key = string.Empty;
            value = string.Empty;
        }

        [XmlAttribute]
        public string key { get; set; }

        [XmlText]
        public string value { get; set; }

        [XmlAttribute]
        public XMLBoolean enabled { get; set; }

        [XmlAttribute]
        public string errorCode { get; set; }
    }

    public struct XMLValue
    {
        private XMLType m_Type;
        private XMLOnOff m_OnOff;
        private XMLBoolean m_Boolean;
        private double m_double;
        private string m_str;
        private int m_Int;
        /// <summary>
        /// Resets every field first, because a struct constructor must assign them all, then stores
        /// the argument in the one field that matches the type. An argument of the wrong runtime
        /// type makes its cast throw, and a null passed for BOOLEAN, INT or DOUBLE fails to unbox.
        /// </summary>
        public XMLValue(XMLType type, Object value)
        {
            m_Type = type;
            m_OnOff = XMLOnOff.Off;
            m_Boolean = XMLBoolean.False;
            m_str = string.Empty;
            m_Int = 0;
            m_double = 0;

            // A type with no case here leaves every field at its reset value.
            switch (m_Type)
            {
                case XMLType.BOOLEAN:
                    m_Boolean = ((bool)value ? XMLBoolean.True : XMLBoolean.False);
                    break;
                case XMLType.ONOFF:
                    m_OnOff = (XMLOnOff)value;
                    break;
                case XMLType.STRING:
                    m_str = (string)value;
                    break;
                case XMLType.INT:
                    m_Int = (int)value;
                    break;
                case XMLType.DOUBLE:
                    m_double = (double)value;
                    break;
            }
        }

        /// <summary>
        /// Returns the field chosen by the stored type; for example, INT with 42 gives "42", and a
        /// type with no case gives an empty string.
        /// </summary>
        public override string ToString()
        {
            switch (m_Type)
            {
                case XMLType.BOOLEAN:
                    return m_Boolean.ToString();
                case XMLType.ONOFF:
                    return m_OnOff.ToString();
                case XMLType.STRING:
                    return m_str;
                case XMLType.INT:
                    return m_Int.ToString();
                case XMLType.DOUBLE:
                    // Formatted with the current culture, so the decimal separator follows the
                    // machine's settings.
                    return m_double.ToString();
            }
            return string.Empty;
        }
    }
}
