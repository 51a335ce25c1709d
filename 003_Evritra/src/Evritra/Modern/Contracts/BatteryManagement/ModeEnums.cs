/*
 * Battery charge-mode, charge-status, health, night-charge and temporary-mode values for XML
 * contracts. Each single-value enum names one state. Each Supported enum is a flag set with one
 * bit per state of its partner, so a set of states fits in one value. For charge mode and health,
 * a state's bit is 1 shifted left by that state's value, so Red (2) maps to 1 << 2 = 4. Every
 * XmlEnum text equals its identifier except DischargingWithAc, which is written
 * "DischargingWithAC".
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.BatteryManagement
{
    public enum BatteryChargeModeType
    {
        [XmlEnum("Normal")]
        Normal,

        [XmlEnum("Storage")]
        Storage,

        [XmlEnum("Quick")]
        Quick,
    }
    public enum BatteryChargeStatusType
    {
        [XmlEnum("NoActivity")]
        NoActivity,

        [XmlEnum("Charging")]
        Charging,

        [XmlEnum("Discharging")]
        Discharging,

        [XmlEnum("DischargingWithAC")]
        DischargingWithAc,

        [XmlEnum("Detached")]
        Detached,

        [XmlEnum("Online")]
        Online,

        [XmlEnum("Error")]
        Error,
    }

    /// <summary>
    /// This flag set has no Online bit, and its Error is 1 &lt;&lt; 5 = 32 although
    /// BatteryChargeStatusType.Error is 6. Converting between the two must therefore go by name,
    /// not by shifting the status value.
    /// </summary>
    [Flags]
    public enum SupportedBatteryChargeStatusType
    {
        [XmlEnum("None")]
        None = 0,

        [XmlEnum("NoActivity")]
        NoActivity = 1 << 0,

        [XmlEnum("Charging")]
        Charging = 1 << 1,

        [XmlEnum("Discharging")]
        Discharging = 1 << 2,

        [XmlEnum("DischargingWithAC")]
        DischargingWithAc = 1 << 3,

        [XmlEnum("Detached")]
        Detached = 1 << 4,

        [XmlEnum("Error")]
        Error = 1 << 5,
    }

    public enum BatteryHealthStatusType
    {
        [XmlEnum("Green")]
        Green,

        [XmlEnum("Yellow")]
        Yellow,

        [XmlEnum("Red")]
        Red,

        [XmlEnum("Invalid")]
        Invalid,

        [XmlEnum("NotInstalled")]
        NotInstalled,

        [XmlEnum("Error")]
        Error,
    }

    [Flags]
    public enum SupportedBatteryHealthStatusType
    {
        [XmlEnum("None")]
        None = 0,

        [XmlEnum("Green")]
        Green = 1 << 0,

        [XmlEnum("Yellow")]
        Yellow = 1 << 1,

        [XmlEnum("Red")]
        Red = 1 << 2,

        [XmlEnum("Invalid")]
        Invalid = 1 << 3,

        [XmlEnum("NotInstalled")]
        NotInstalled = 1 << 4,

        [XmlEnum("Error")]
        Error = 1 << 5,
    }

    [Flags]
    public enum SupportedBatteryChargeModeType
    {
        [XmlEnum("None")]
        None = 0,

        [XmlEnum("Normal")]
        Normal = 1 << 0,

        [XmlEnum("Storage")]
        Storage = 1 << 1,

        [XmlEnum("Quick")]
        Quick = 1 << 2,
    }

    /// <summary>
    /// NotSupported is 0, so the default value of this type reads as not supported rather than On
    /// or Off.
    /// </summary>
    public enum BatteryNightChargeModeType
    {
        [XmlEnum("NotSupported")]
        NotSupported = 0,

        [XmlEnum("On")]
        On = 1,

        [XmlEnum("Off")]
        Off = 2,
    }

    /// <summary>
    /// Values are powers of two (1, 2, 4), like a flag set, but the enum has no Flags attribute.
    /// </summary>
    public enum BatteryTemporaryModeType
    {
        [XmlEnum("None")]
        None = 0,

        [XmlEnum("Permanent")]
        Permanent = 1,

        [XmlEnum("PlugIn")]
        PlugIn = 1 << 1,

        [XmlEnum("DynamicLifeSpan")]
        DynamicLifeSpan = 1 << 2,
    }
}
