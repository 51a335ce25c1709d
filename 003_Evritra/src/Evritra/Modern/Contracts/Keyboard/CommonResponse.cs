/*
 * Keyboard reply carrying reserved information and an error code. The code is stored as an
 * ErrorCodeType member name in errorCodeDoNotUse, which JSON skips, and exposed through ErrorCode
 * as the numbers 0 to 3 for Success, NoCapability, InvalidOption and Unknown.
 */
using System.Xml.Serialization;
using Newtonsoft;
using Newtonsoft.Json;
using System;

namespace Evritra.Modern.Contracts.Keyboard
{
    [XmlRoot(ElementName = "CommonResponse", Namespace = null)]
    public sealed class CommonResponse
    {
        [JsonProperty("reservedInformation")]
        public ReservedInformation reservedInformation { get; set; }

        /// <summary>
        /// Holds the name produced by ErrorCodeType's ToString; any other string makes ErrorCode
        /// read as null.
        /// </summary>
        [JsonIgnore]
        public string errorCodeDoNotUse { get; set; }

        [JsonProperty("errorCode")]
        public int? ErrorCode
        {
            // Returns null both when nothing is stored and when the stored string names none of
            // the four members, so a null errorCode in JSON does not tell these cases apart.
            get
            {
                if (errorCodeDoNotUse == null)
                {
                    return null;
                }
                else if (errorCodeDoNotUse.Equals(ErrorCodeType.Success.ToString()))
                {
                    return 0;
                }
                else if (errorCodeDoNotUse.Equals(ErrorCodeType.NoCapability.ToString()))
                {
                    return 1;
                }
                else if (errorCodeDoNotUse.Equals(ErrorCodeType.InvalidOption.ToString()))
                {
                    return 2;
                }
                else if (errorCodeDoNotUse.Equals(ErrorCodeType.Unknown.ToString()))
                {
                    return 3;
                }
                else
                {
                    return null;
                }
            }
            // Numbers outside 0 to 3 clear the stored name: setting 7 stores null and ErrorCode
            // then reads null, so out-of-range codes do not round-trip.
            set
            {
                if (value == null)
                {
                    errorCodeDoNotUse = null;
                }
                else if (value == 0)
                {
                    errorCodeDoNotUse = ErrorCodeType.Success.ToString();
                }
                else if (value == 1)
                {
                    errorCodeDoNotUse = ErrorCodeType.NoCapability.ToString();
                }
                else if (value == 2)
                {
                    errorCodeDoNotUse = ErrorCodeType.InvalidOption.ToString();
                }
                else if (value == 3)
                {
                    errorCodeDoNotUse = ErrorCodeType.Unknown.ToString();
                }
                else
                {
                    errorCodeDoNotUse = null;
                }
            }



        }
    }
}
