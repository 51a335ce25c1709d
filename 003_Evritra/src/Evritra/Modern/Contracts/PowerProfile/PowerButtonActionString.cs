using System.Xml.Serialization;

namespace Evritra.Modern.Contracts.PowerProfile
{
    /// <summary>
    /// The numbers run backwards from speed, with Highest = 0 and Lowest = 3. cpuSpeedNull is -1,
    /// which lies outside that range.
    /// </summary>
    public enum CpuSpeedType
    {
        // When you need to set Brightness only, This value used to make Cpu value invalid.
        [XmlEnum(Name= "cpuSpeedNull")]
        cpuSpeedNull = -1,
        // Battery Low (cpuSpeedLowest)
        [XmlEnum(Name = "cpuSpeedLowest")]
        cpuSpeedLowest = 3,
        // Battery (cpuSpeedLow)
        [XmlEnum(Name = "cpuSpeedLow")]
        cpuSpeedLow = 2,
        // Adaptive (cpuSpeedAdaptive)
        [XmlEnum(Name = "cpuSpeedAdaptive")]
        cpuSpeedAdaptive = 1,
        // Performance (cpuSpeedHighest)
        [XmlEnum(Name = "cpuSpeedHighest")]
        cpuSpeedHighest = 0
    }
}

namespace Evritra.Modern.Contracts.PowerProfile
{
    /// <summary>
    /// These strings match the XmlEnum names of PowerButtonActionType.
    /// </summary>
    static class PowerButtonActionString

    {
        public const string DoNothing = "DoNothing";
        public const string Sleep = "Sleep";
        public const string Hibernate = "Hibernate";
        public const string Shutdown = "Shutdown";
        public const string PowerOffDisplay = "PowerOffDisplay";
    }
}
