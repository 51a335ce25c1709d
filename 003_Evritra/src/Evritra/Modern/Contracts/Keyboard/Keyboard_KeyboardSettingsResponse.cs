/*
 * Defines the keyboard settings reply and its SettingList and Setting types, plus XMLValue, which
 * keeps one value of a chosen kind and formats it as text. Each Setting stores its error code as
 * an ErrorCodeType member name and exposes it in JSON as 0 to 3, the same mapping the keyboard
 * CommonResponse uses. XMLValue sets every field in its constructor and afterwards only reads
 * them, so its text depends only on the type and value it was built with.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Evritra.Modern.Contracts.Keyboard
{
    public class KeyboardSettingsResponse
    {
        [JsonProperty("reservedInformation")]
        public ReservedInformation reservedInformation { get; set; }


        [JsonProperty("settingList")]
        public SettingList List { get; set; }
    }
    #region SettingList
    public sealed class SettingList
    {
        public SettingList()
        {
            this.Items = new List<Setting>();
        }

        [JsonProperty("setting")]
        public List<Setting> Items { get; set; }
    }
    #endregion

    #region Setting
    public sealed class Setting
    {
        /// <summary>
        /// key and value start empty; enabled starts at the default XMLBoolean value and errorCode
        /// at null.
        /// </summary>
        public Setting()
        {
            this.key = string.Empty;
            this.value = string.Empty;
        }

        [JsonProperty("key")]
        public string key { get; set; }

        [JsonProperty("value")]
        public string value { get; set; }

        /// <summary>
        /// Json.NET writes an enum property as its number unless a converter is set, and none is
        /// set here.
        /// </summary>
        [JsonProperty("enabled")]
        public XMLBoolean enabled { get; set; }

        [JsonIgnore]
        public string errorCodeDoNotUse { get; set; }

        [JsonProperty("errorCode")]
        public int? errorCode
        {
            // Reads null for no stored name and for any name outside the four members; a stored
            // NoCapability name reads as 1.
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
            // Only 0 to 3 are kept; 5 stores null and errorCode then reads null.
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
    #endregion

    #region Structure of XMLValue


    public struct XMLValue
    {
        /// <summary>
        /// m_Type selects the one field that holds the value; the other fields keep the defaults
        /// set in the constructor.
        /// </summary>
        private XMLType m_Type;

        private XMLOnOff m_OnOff;

        private XMLBoolean m_Boolean;

        private double m_double;

        private string m_str;

        private int m_Int;

        public XMLValue(XMLType type, object value)
        {
            this.m_Type = type;
            this.m_OnOff = XMLOnOff.Off;
            this.m_Boolean = XMLBoolean.False;
            this.m_str = string.Empty;
            this.m_Int = 0;
            this.m_double = 0;
            // Each case converts value with a cast, so a boxed value of another type throws
            // InvalidCastException; for BOOLEAN value must be a bool, turned into XMLBoolean.True
            // or False.
            switch (this.m_Type)
            {
                case XMLType.BOOLEAN:
                    this.m_Boolean = (bool)value ? XMLBoolean.True : XMLBoolean.False;
                    break;
                case XMLType.ONOFF:
                    this.m_OnOff = (XMLOnOff)value;
                    break;
                case XMLType.STRING:
                    // A null string is kept as null, so ToString then returns null rather than an
                    // empty string.
                    this.m_str = (string)value;
                    break;
                case XMLType.INT:
                    this.m_Int = (int)value;
                    break;
                case XMLType.DOUBLE:
                    this.m_double = (double)value;
                    break;
            }
        }

        /// <summary>
        /// Formats the field chosen by m_Type, e.g. INT with 42 gives 42 and BOOLEAN with true
        /// gives the name of XMLBoolean.True; a type outside the five cases gives an empty string,
        /// and DOUBLE follows the current culture's number format.
        /// </summary>
        public override string ToString()
        {
            switch (this.m_Type)
            {
                case XMLType.BOOLEAN:
                    return this.m_Boolean.ToString();
                case XMLType.ONOFF:
                    return this.m_OnOff.ToString();
                case XMLType.STRING:
                    return this.m_str;
                case XMLType.INT:
                    return this.m_Int.ToString();
                case XMLType.DOUBLE:
                    return this.m_double.ToString();
                default:
                    return string.Empty;
            }
        }
    }
    #endregion
}
