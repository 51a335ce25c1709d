/*
 * Holds two settable boolean flags and has no behavior of its own.
 */
namespace NormeVik.Engine.Services
{
    public class ScanLogConfig
    {
        public bool ShouldShowRecoverBadSectorsInfo { get; set; }

        public bool ShouldGetBatteryCapacityInfo { get; set; }
    }
}
