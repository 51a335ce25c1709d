using System;
using System.Xml.Serialization;

namespace Contract_OLED
{
    /// <summary>
    /// Sequential error codes, one name per value; not bit flags.
    /// </summary>
    public enum XMLErrorCodeType
    {
        [XmlEnum(Name = "Success")]
        Success = 0,
        [XmlEnum(Name = "InvalidOption")]
        InvalidOption = 1,
        [XmlEnum(Name = "NoCapability")]
        NoCapability = 2,
        /// <summary>
        /// The text "UnKnown" keeps its capital K, matching CommonErrorCode.UnKnown.
        /// </summary>
        [XmlEnum(Name = "UnKnown")]
        UnKnown = 3
    }
}
