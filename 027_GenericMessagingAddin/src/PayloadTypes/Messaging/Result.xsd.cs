/*
 * Outcome values; StringEnumConverter writes JSON names such as "Success", while XML uses the
 * lowercase "success".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Xml.Serialization;

namespace GenericMessagingAddin.PayloadTypes.Messaging
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum Result
    {
        [XmlEnum(Name = "success")]
        Success,
        [XmlEnum(Name = "fail")]
        Fail,
        [XmlEnum(Name = "warning")]
        Warning,
    }
}
