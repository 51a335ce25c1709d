/*
 * A single keyboard setting: key and enabled are XML attributes, value is element text, and
 * errorCode is an attribute holding an ErrorCodeType member name that JSON sees as a number
 * through ErrorCodeJson.
 */
using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.Keyboard
{
    /// <remarks/>
    [XmlType(AnonymousType = true)]
    public sealed class Setting : Serialization<Setting>
    {
        /// <summary>
        /// Starting key and value as empty strings means a new setting serializes with an empty key
        /// attribute and empty text instead of leaving them out; enabled stays at its zero member,
        /// True.
        /// </summary>
        public Setting()
        {
            key = string.Empty;
            value = string.Empty;
        }

        /// <remarks/>
        [XmlAttribute]
        [JsonProperty]
        public string key { get; set; }

        /// <remarks/>
        [XmlText]
        [JsonProperty]
        public string value { get; set; }

        /// <remarks/>
        [XmlAttribute]
        [JsonProperty]
        public XMLBoolean enabled { get; set; }

        /// <remarks/>
        [JsonIgnore]
        [XmlAttribute(AttributeName = "errorCode")]
        public string errorCode { get; set; }

        /// <summary>
        /// Converts between the errorCode name and its number, e.g. "NoCapability" and 1; a null or
        /// unmatched name, compared case-sensitively, gives null.
        /// </summary>
        [JsonProperty(PropertyName = "errorCode")]
        [XmlIgnore]
        public int? ErrorCodeJson 
        {
            get
            {
                if (errorCode == null)
                {
                    return null;
                }

                if (errorCode.Equals(ErrorCodeType.Success.ToString()))
                {
                    return (int)ErrorCodeType.Success;
                }

                if (errorCode.Equals(ErrorCodeType.NoCapability.ToString()))
                {
                    return (int)ErrorCodeType.NoCapability;
                }

                if (errorCode.Equals(ErrorCodeType.InvalidOption.ToString()))
                {
                    return (int)ErrorCodeType.InvalidOption;
                }

                if (errorCode.Equals(ErrorCodeType.Unknown.ToString()))
                {
                    return (int)ErrorCodeType.Unknown;
                }

                return null;
            } 
            set 
            { 
                // A null value clears errorCode here and then also reaches the final else below,
                // because comparing a null int? with a number is false.
                if (value == null)
                {
                    errorCode = null;
                }

                if (value == (int)ErrorCodeType.Success)
                {
                    errorCode = ErrorCodeType.Success.ToString();
                }
                else if (value == (int)ErrorCodeType.NoCapability)
                {
                    errorCode = ErrorCodeType.NoCapability.ToString();
                }
                else if (value == (int)ErrorCodeType.InvalidOption)
                {
                    errorCode = ErrorCodeType.InvalidOption.ToString();
                }
                else if (value == (int)ErrorCodeType.Unknown)
                {
                    errorCode = ErrorCodeType.Unknown.ToString();
                }
                else
                {
                    // Any number outside 0 to 3, e.g. 9, clears errorCode rather than keeping the
                    // previous value.
                    errorCode = null;
                }
            }
        }
    }
}
