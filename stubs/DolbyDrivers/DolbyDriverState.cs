// Stand-in state of the Dolby audio driver on this machine, shared by the driver stand-ins (HSA, DAX3, DAX2, DS1).
// It lives in HKCU\Software\Evritra\StandIn\Dolby like a device's state outside the process: "Driver" names the
// generation that is installed (HSA, DAX3, DAX2 or DS1; none when absent), "Enabled" (0/1), "Profile" (the driver's
// profile number), "CSD" (call feature 0/1), "ECourse" (1 when the driver offers ECourse), "Dynamic" (1 when the
// Dynamic profile exists).
using System;
using Microsoft.Win32;

namespace DolbyStandIn
{
    public static class DolbyDriverState
    {
        public const string KeyPath = @"Software\Evritra\StandIn\Dolby";

        /// <summary>True when the named generation is the installed driver.</summary>
        public static bool IsInstalled(string generation)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                return string.Equals(key?.GetValue("Driver") as string, generation, StringComparison.OrdinalIgnoreCase);
            }
        }

        public static bool Enabled
        {
            get { return Get("Enabled", 1) != 0; }
            set { Set("Enabled", value ? 1 : 0); }
        }

        public static int Profile
        {
            get { return Get("Profile", 0); }
            set { Set("Profile", value); }
        }

        public static int Get(string name, int defaultValue)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                return key == null ? defaultValue : (int)key.GetValue(name, defaultValue);
            }
        }

        public static void Set(string name, int value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>The COM error a call gets when the driver's class is not registered.</summary>
        public static Exception NotInstalled(string generation)
        {
            return new System.Runtime.InteropServices.COMException("Dolby " + generation + " driver not installed", unchecked((int)0x80040154));
        }
    }
}
