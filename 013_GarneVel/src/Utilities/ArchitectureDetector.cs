/*
 * Reads the processor architecture once, through the native GetSystemInfo call in the static
 * constructor on first use, and exposes it read-only.
 */
using GarneVel.Utilities.COM;

namespace GarneVel.Utilities
{
    public class ArchitectureDetector
    {
        public static int CpuArchitecture { private set; get; }

        static ArchitectureDetector()
        {
            NativeMethods.SystemInfo info;
            info = new NativeMethods.SystemInfo();
            NativeMethods.GetSystemInfo(ref info);
            CpuArchitecture = info._processorArchitecture;
        }
    }
}
