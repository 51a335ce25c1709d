using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Evritra.VantageService.Utilities.RegistryUtil
{
    public enum RegistryValueType
    {
        String,
        REG_SZ = String,
        DWord,
    }

    /// <summary>
    /// Registry access by full key path ("HKEY_LOCAL_MACHINE\SOFTWARE\..." or "HKLM\SOFTWARE\...").
    /// The bool picks the 64-bit view (true) or the 32-bit view (false). Reads give null and
    /// writes false when the key or value is missing or not accessible.
    /// </summary>
    public class RegistryHelper
    {
        private static readonly Dictionary<string, RegistryHive> Hives = new Dictionary<string, RegistryHive>(StringComparer.OrdinalIgnoreCase)
        {
            { "HKEY_LOCAL_MACHINE", RegistryHive.LocalMachine },
            { "HKLM", RegistryHive.LocalMachine },
            { "HKEY_CURRENT_USER", RegistryHive.CurrentUser },
            { "HKCU", RegistryHive.CurrentUser },
            { "HKEY_CLASSES_ROOT", RegistryHive.ClassesRoot },
            { "HKCR", RegistryHive.ClassesRoot },
            { "HKEY_USERS", RegistryHive.Users },
            { "HKU", RegistryHive.Users },
        };

        public string QueryValue(string key, string name, bool is64Bit = true)
        {
            try
            {
                using (var regKey = Open(key, is64Bit, false))
                {
                    return regKey?.GetValue(name)?.ToString();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public Dictionary<string, string> QueryAll(string key, bool is64Bit = true)
        {
            using (var regKey = Open(key, is64Bit, false))
            {
                return (regKey?.GetValueNames() ?? new string[0]).ToDictionary(name => name, name => regKey.GetValue(name)?.ToString());
            }
        }

        public string[] QuerySubKeys(string key, bool is64Bit = true)
        {
            using (var regKey = Open(key, is64Bit, false))
            {
                return regKey?.GetSubKeyNames() ?? new string[0];
            }
        }

        public bool WriteValue(string key, string name, object value, bool is64Bit = true, RegistryValueType type = RegistryValueType.String)
        {
            try
            {
                using (var regKey = Open(key, is64Bit, true))
                {
                    if (type == RegistryValueType.DWord)
                    {
                        regKey.SetValue(name, Convert.ToInt32(value), RegistryValueKind.DWord);
                    }
                    else
                    {
                        regKey.SetValue(name, value?.ToString() ?? string.Empty, RegistryValueKind.String);
                    }

                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool DeleteValue(string key, string name, bool is64Bit = true)
        {
            try
            {
                using (var regKey = Open(key, is64Bit, false, true))
                {
                    regKey?.DeleteValue(name, false);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static RegistryKey Open(string key, bool is64Bit, bool create, bool writable = false)
        {
            var separator = key.IndexOf('\\');
            var hiveName = separator < 0 ? key : key.Substring(0, separator);
            var subKey = separator < 0 ? string.Empty : key.Substring(separator + 1);
            if (!Hives.TryGetValue(hiveName, out var hive))
            {
                throw new ArgumentException("Unknown registry hive in " + key, nameof(key));
            }

            using (var baseKey = RegistryKey.OpenBaseKey(hive, is64Bit ? RegistryView.Registry64 : RegistryView.Registry32))
            {
                return create ? baseKey.CreateSubKey(subKey) : baseKey.OpenSubKey(subKey, writable);
            }
        }
    }
}
