/*
 * Carries a command's result code, stored as an ErrorCodeType member name for XML and exposed to
 * JSON as that enum's number through ErrorCodeJson.
 */
using System;
using System.Xml.Serialization;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.Keyboard
{
    [XmlRoot(ElementName = "CommonResponse", Namespace = null)]
    public sealed class CommonResponse : Serialization<CommonResponse>
    {
        /// <summary>
        /// Holds the name of an ErrorCodeType member as text, e.g. "NoCapability"; JSON never reads
        /// or writes this property directly.
        /// </summary>
        [JsonIgnore]
        [XmlElement(ElementName = "ErrorCode")]
        public string ErrorCode { get; set; }

        /// <summary>
        /// Maps the stored name to its enum number and back, so XML carries "InvalidOption" while
        /// JSON carries 2.
        /// </summary>
        [JsonProperty(PropertyName = "errorCode")]
        [XmlIgnore]
        public int? ErrorCodeJson
        {
            get
            {
                if (ErrorCode == null)
                {
                    return null;
                }

                // Names are matched case-sensitively, so a name such as "success" falls through
                // every check and yields null.
                if (ErrorCode.Equals(ErrorCodeType.Success.ToString()))
                {
                    return (int)ErrorCodeType.Success;
                }

                if (ErrorCode.Equals(ErrorCodeType.NoCapability.ToString()))
                {
                    return (int)ErrorCodeType.NoCapability;
                }

                if (ErrorCode.Equals(ErrorCodeType.InvalidOption.ToString()))
                {
                    return (int)ErrorCodeType.InvalidOption;
                }

                if (ErrorCode.Equals(ErrorCodeType.Unknown.ToString()))
                {
                    return (int)ErrorCodeType.Unknown;
                }

                return null;
            }
            set
            {
                // A null value clears the code here and then also reaches the final else below,
                // because lifted comparisons of null with a number are false.
                if (value == null)
                {
                    ErrorCode = null;
                }

                if (value == (int)ErrorCodeType.Success)
                {
                    ErrorCode = ErrorCodeType.Success.ToString();
                }
                else if (value == (int)ErrorCodeType.NoCapability)
                {
                    ErrorCode = ErrorCodeType.NoCapability.ToString();
                }
                else if (value == (int)ErrorCodeType.InvalidOption)
                {
                    ErrorCode = ErrorCodeType.InvalidOption.ToString();
                }
                else if (value == (int)ErrorCodeType.Unknown)
                {
                    ErrorCode = ErrorCodeType.Unknown.ToString();
                }
                else
                {
                    // Any number outside 0 to 3, e.g. 7, clears the code rather than keeping the
                    // previous one.
                    ErrorCode = null;
                }
            }
        }
    }
}
