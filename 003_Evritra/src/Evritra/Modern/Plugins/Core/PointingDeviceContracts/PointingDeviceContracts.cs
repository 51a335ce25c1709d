/*
 * Enums that give pointing-device values a fixed text when they are written to or read from XML.
 * Each XmlEnum attribute sets the text the XmlSerializer uses in place of the member name, and
 * members without one keep their own name. The string constants mirror one of these enums for code
 * that handles the values as plain text.
 */
using System;

using System.Xml.Serialization;

namespace Evritra.Modern.Plugins.Core.PointingDeviceContracts
{
    [Flags]
    public enum CapabilitiesType
    {
        [XmlEnum("None")]
        None = 0,
        /// <summary>
        /// C# names can't begin with a digit, so the serialized texts 2BCP, 3Plus2BCP and 5BCP are
        /// spelled out as TwoBCP and the like in code.
        /// </summary>
        [XmlEnum("2BCP")]
        TwoBCP = 1,
        [XmlEnum("3Plus2BCP")]
        ThreePlusTwoBCP = 2,
        [XmlEnum("5BCP")]
        FiveBCP = 3
    }

    /// <summary>
    /// Holds the same texts as the XmlEnum names on XMLErrorCodeType, for comparing or building
    /// those values as strings.
    /// </summary>
    internal static class ErrorCodeConstString
    {
        public const string True = "True";
        public const string False = "False";
        public const string NoCapability = "NoCapability";
    }

    public enum ErrorCodeType
    {
        /// <summary>
        /// Having no XmlEnum attribute, this member serializes as "Success", while the others use
        /// lowercase text with spaces.
        /// </summary>
        Success,
        [XmlEnum("failure")]
        Failure,
        [XmlEnum("no capability")]
        NoCapability,
        [XmlEnum("read only")]
        ReadOnly,
        [XmlEnum("invalid option")]
        InvalidOption,
        [XmlEnum("unknown")]
        Unknown
    }

    public enum XMLBoolean
    {
        [XmlEnum("False")]
        False,
        [XmlEnum("True")]
        True
    }

    [Flags]
    public enum XMLErrorCodeType
    {
        [XmlEnum("True")]
        True = 0,
        [XmlEnum("False")]
        False = 1,
        [XmlEnum("NoCapability")]
        NoCapability = 2
    }

    public enum XMLOnOff
    {
        [XmlEnum("On")]
        On,
        [XmlEnum("Off")]
        Off
    }

    /// <summary>
    /// Names the kinds of value a setting can carry: the two text enums above, or a plain integer,
    /// double or string.
    /// </summary>
    public enum XMLType
    {
        BOOLEAN,
        ONOFF,
        INT,
        DOUBLE,
        STRING
    }
};
