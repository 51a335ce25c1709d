using System;
using System.Xml.Serialization;

namespace Contract_OLED
{
    /// <summary>
    /// Because the type carries Flags, UnKnown (3) has the same bits as InvalidOption |
    /// NoCapability (1 | 2), so a bit test for either flag also matches UnKnown.
    /// </summary>
    [Flags]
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
