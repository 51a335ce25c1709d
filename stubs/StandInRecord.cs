// The record a device stand-in keeps of its device in HKCU\Software\Evritra\StandIn\<device>, as strings: a set is
// seen by the next get, a value never set keeps the caller's default; the string "Installed" = "0" means no service.
// Linked into the power client stand-ins (stubs/ThinkPowerClient, stubs/SmartStandbyClient).
using System;
using System.Globalization;
using Microsoft.Win32;

internal static class StandInRecord
{
    internal static bool Installed(string keyPath) => Read(keyPath, "Installed", 1) != 0;

    internal static T Read<T>(string keyPath, string name, T defaultValue)
    {
        using (var key = Registry.CurrentUser.OpenSubKey(keyPath))
        {
            var value = key?.GetValue(name) as string;
            return value == null ? defaultValue : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    internal static void Write(string keyPath, string name, object value)
    {
        using (var key = Registry.CurrentUser.CreateSubKey(keyPath))
        {
            key.SetValue(name, Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }
}
