using Newtonsoft.Json;
using System;
using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    /// <summary>
    /// Class for string of CPU speed type.
    /// </summary>
    static class CpuSpeedStrings
    {
        /// <summary>
        /// These texts are the XML names of the CpuSpeedType members below. The numbers run the
        /// other way from the names: CpuSpeedHighest is 0 and CpuSpeedLowest is 3, so a larger
        /// value means a slower CPU. CpuSpeedNull is -1, outside that range.
        /// </summary>
        public const string CpuSpeedNull = @"cpuSpeedNull";
        public const string CpuSpeedLowest = @"cpuSpeedLowest";
        public const string CpuSpeedLow = @"cpuSpeedLow";
        public const string CpuSpeedAdaptive = @"cpuSpeedAdaptive";
        public const string CpuSpeedHighest = @"cpuSpeedHighest";
    }
    /// <summary>
    /// Enum for CPU performance level.
    /// </summary>
    public enum CpuSpeedType
    {
        /// <summary>
        /// Initial value. Should never be returned by API. 
        /// </summary>
        [XmlEnum(Name = CpuSpeedStrings.CpuSpeedNull)]
        CpuSpeedNull = -1,

        /// <summary>
        /// Lowest CPU speed.
        /// </summary>
        [XmlEnum(Name = CpuSpeedStrings.CpuSpeedLowest)]
        CpuSpeedLowest = 3,

        /// <summary>
        /// Low CPU speed.
        /// </summary>
        [XmlEnum(Name = CpuSpeedStrings.CpuSpeedLow)]
        CpuSpeedLow = 2,

        /// <summary>
        /// Adaptive CPU speed.
        /// </summary>
        [XmlEnum(Name = CpuSpeedStrings.CpuSpeedAdaptive)]
        CpuSpeedAdaptive = 1,

        /// <summary>
        /// Highest CPU speed.
        /// </summary>
        [XmlEnum(Name = CpuSpeedStrings.CpuSpeedHighest)]
        CpuSpeedHighest = 0,
    }
}
