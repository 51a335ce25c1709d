// Stand-in for the audio codec command tool (the driver's CmdUtil) that 044 runs as "<feature>" (get) or
// "<feature> <value>" (set) and reads by exit code. The codec's feature states are the driver's status values in
// HKLM SOFTWARE\Evritra\Audio\Integrated (bf = BFStatus, ff = FFStatus, vr = VRStatus, kn = KNStatus,
// ve = AECStatus, dm = DMStatus, any other feature <FEATURE>Status): a get exits with the value, a set writes it and
// exits 0; a feature the codec lacks (no value) exits 255.
using System.Collections.Generic;
using Microsoft.Win32;

namespace AudioCmdUtil
{
    internal static class Program
    {
        private const string KeyPath = @"SOFTWARE\Evritra\Audio\Integrated";
        private const int NotSupported = 255;

        private static readonly Dictionary<string, string> ValueNames = new Dictionary<string, string>
        {
            { "BF", "BFStatus" }, { "FF", "FFStatus" }, { "VR", "VRStatus" },
            { "KN", "KNStatus" }, { "VE", "AECStatus" }, { "DM", "DMStatus" }
        };

        private static int Main(string[] args)
        {
            if (args.Length == 0)
                return -1;
            string feature = args[0].ToUpperInvariant();
            string name = ValueNames.TryGetValue(feature, out string known) ? known : feature + "Status";
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(KeyPath))
            {
                object current = key.GetValue(name);
                if (!(current is int))
                    return NotSupported;
                if (args.Length == 1)
                    return (int)current;
                if (!int.TryParse(args[1], out int value))
                    return -1;
                key.SetValue(name, value);
                return 0;
            }
        }
    }
}
