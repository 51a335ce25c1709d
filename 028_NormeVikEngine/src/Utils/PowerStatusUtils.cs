/*
 * Exposes the current power state from Windows Forms SystemInformation.PowerStatus. It reads the
 * state afresh on each property access and caches nothing.
 */
using System.Windows.Forms;

namespace NormeVik.Engine.Utils
{
    internal static class PowerStatusUtils
    {
        public static bool IsRunningOnBattery
        {
            get
            {
                // Any line status other than Online, including Unknown, counts as off the power
                // line.
                return !IsPowerLineOnline && IsBatteryPresent;
            }
        }

        public static bool IsPowerLineOnline
        {
            get
            {
                return SystemInformation.PowerStatus.PowerLineStatus == PowerLineStatus.Online;
            }

        }

        public static bool IsBatteryPresent
        {
            get
            {
                return !SystemInformation.PowerStatus.BatteryChargeStatus.HasFlag(BatteryChargeStatus.NoSystemBattery);
            }
        }

        public static float BatteryChargePercentage
        {
            get
            {
                // BatteryLifePercent is a fraction, so 0.45 becomes 45.
                return SystemInformation.PowerStatus.BatteryLifePercent * 100;
            }
        }
    }
}
