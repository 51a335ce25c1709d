/*
 * Enumerations for the keyboard contract: prime key mode, error codes, backlight levels and
 * timeouts, and a boolean written to XML as text.
 */
using System.CodeDom.Compiler;
using System.Xml.Serialization;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace Evritra.Modern.Contracts.Keyboard 
{
    public enum PrimeKeyType
    {
        Hotkey,
        Fnkey
    }

    /// <summary>
    /// Member order fixes the numbers, Success 0 through Unknown 3, which CommonResponse and
    /// Setting send as JSON error codes.
    /// </summary>
    public enum ErrorCodeType
    {
        Success,
        NoCapability,
        InvalidOption,
        Unknown
    }

    public enum BacklightLevelType
    {
        Off,
        Level_1,
        Level_2,
        Auto,
        DisabledOff
    }

    public enum BacklightMaxLevelType
    {
        NoCapability,
        OneLevel,
        TwoLevels,
        TwoLevelsRedWhite,
        TwoLevelsAuto,
    }

    public enum BacklightTimeOutLevelType
    {
        ThirtySeconds,
        OneMinute,
        FiveMinutes,
        Never,
    }

    public enum XMLBoolean
    {
        /// <summary>
        /// True is the first member, value 0, so any XMLBoolean field not set explicitly reads as
        /// True.
        /// </summary>
        [XmlEnum(Name = "True")]
        True,
        [XmlEnum(Name = "False")]
        False
    }
}
