// Stand-in for the firmware's WMI interface (a device): there is no BIOS WMI here. The values that
// the firmware would report are read from the registry key below, one DWORD a hexadecimal id
// (e.g. "1F"), so that the config service's feature-tag rules run on values a test or a person
// sets; an id with no value is an id the firmware does not know.
using Microsoft.Win32;

namespace GarneVel.ConfigService.WMITag
{
    public static class EvritraBiosWmiInterface
    {
        private const string StandInKey = @"SOFTWARE\Evritra\BiosWmiStandIn";

        public static bool GetCapability(uint id, out uint? value) => Read("Capability", id, out value);

        public static bool GetFeatureValue(uint id, out uint? value) => Read("Feature", id, out value);

        private static bool Read(string kind, uint id, out uint? value)
        {
            value = null;
            using (var key = Registry.LocalMachine.OpenSubKey(StandInKey + "\\" + kind))
            {
                var raw = key?.GetValue(id.ToString("X"));
                if (raw == null)
                    return false;
                value = unchecked((uint)(int)raw);
                return true;
            }
        }
    }
}
