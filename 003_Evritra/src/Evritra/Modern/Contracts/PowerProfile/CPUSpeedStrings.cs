/*
 * CPU speed names as strings; each one equals the XmlEnum name of the matching CpuSpeedType
 * member.
 */
namespace Evritra.Modern.Contracts.PowerProfile
{
    static class CPUSpeedStrings
    {
        /// <summary>
        /// Pairs with CpuSpeedType.cpuSpeedNull, whose value is -1 rather than a speed level.
        /// </summary>
        public const string cpuSpeedNull = "cpuSpeedNull";
        // Battery Low (cpuSpeedLowest)
        public const string cpuSpeedLowest = "cpuSpeedLowest";
        // Battery (cpuSpeedLow)
        public const string cpuSpeedLow = "cpuSpeedLow";
        // Adaptive (cpuSpeedAdaptive)
        public const string cpuSpeedAdaptive = "cpuSpeedAdaptive";
        // Performance (cpuSpeedHighest)
        public const string cpuSpeedHighest = "cpuSpeedHighest";
    }
}
