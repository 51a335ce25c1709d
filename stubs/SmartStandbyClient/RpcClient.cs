// Stand-in for the native Smart Standby client SmartStandbyClient.RpcClient (its service is not here), with the
// members 013's PowerClient calls. Each call answers 0 and keeps the values in
// HKCU\Software\Evritra\StandIn\SmartStandbyClient as "<feature>.<value>" strings: a set is seen by the next get.
// "Installed" = 0 makes every call fail with 1 (no service).
using System;

namespace SmartStandbyClient
{
    public class RpcClient
    {
        private const string KeyPath = @"Software\Evritra\StandIn\SmartStandbyClient";

        public int ClientGetSmartStandbyEnabled(ref bool bEnabled)
        {
            if (!Installed()) return NotInstalled;
            bEnabled = Read("SmartStandby.value", bEnabled);
            return 0;
        }

        public int ClientGetActiveStartEnd(ref string strValue)
        {
            if (!Installed()) return NotInstalled;
            strValue = Read("ActiveStartEnd.value", strValue);
            return 0;
        }

        public int ClientGetDaysOfWeekOff(ref int days_of_week_off)
        {
            if (!Installed()) return NotInstalled;
            days_of_week_off = Read("DaysOfWeekOff.value", days_of_week_off);
            return 0;
        }

        public int ClientSetSmartStandby(bool isEnabled)
        {
            if (!Installed()) return NotInstalled;
            Write("SmartStandby.value", isEnabled);
            return 0;
        }

        public int ClientSetDaysOfWeekOff(int days_of_week_off)
        {
            if (!Installed()) return NotInstalled;
            Write("DaysOfWeekOff.value", days_of_week_off);
            return 0;
        }

        public int ClientSetActiveStartEnd(string timeStartEnd)
        {
            if (!Installed()) return NotInstalled;
            Write("ActiveStartEnd.value", timeStartEnd);
            return 0;
        }

        public int ClientIsAutonomic(ref bool autonomic_status)
        {
            if (!Installed()) return NotInstalled;
            autonomic_status = Read("Autonomic.value", autonomic_status);
            return 0;
        }

        public int ClientSetAutonomic(bool isEnabled)
        {
            if (!Installed()) return NotInstalled;
            Write("Autonomic.value", isEnabled);
            return 0;
        }

        public int ClientIsPresenceDataSufficient(ref bool pbIsSufficient)
        {
            if (!Installed()) return NotInstalled;
            pbIsSufficient = Read("IsPresenceDataSufficient.value", pbIsSufficient);
            return 0;
        }

        public int ClientGetUserPresenceIntervals(ref string intervalsXml)
        {
            if (!Installed()) return NotInstalled;
            intervalsXml = Read("UserPresenceIntervals.value", intervalsXml);
            return 0;
        }

        public int ClientGetActiveHours(ref string activeHoursXml)
        {
            if (!Installed()) return NotInstalled;
            activeHoursXml = Read("ActiveHours.value", activeHoursXml);
            return 0;
        }

        public int ClientGetServiceSpecVer(ref int specVersion)
        {
            if (!Installed()) return NotInstalled;
            specVersion = Read("ServiceSpecVer.value", specVersion);
            return 0;
        }

        public int SmartStandbyClientInitialize()
        {
            return Installed() ? 0 : NotInstalled;
        }

        private const int NotInstalled = 1;

        /// <summary>The device (its service) is there unless "Installed" is 0.</summary>
        private static bool Installed() => StandInRecord.Installed(KeyPath);

        private static T Read<T>(string name, T defaultValue) => StandInRecord.Read(KeyPath, name, defaultValue);

        private static void Write(string name, object value) => StandInRecord.Write(KeyPath, name, value);
    }
}
