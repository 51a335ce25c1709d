using System;
using Microsoft.Win32;

namespace Evritra.VantageService.Utilities.Addin
{
    /// <summary>
    /// Persistent key/value settings of the running addin, in the registry under
    /// SOFTWARE\Evritra\VantageService\AddinSettings\&lt;AddinName&gt; of HKCU or HKLM.
    /// </summary>
    public sealed class AddinSetting
    {
        private const string SettingsKey = @"SOFTWARE\Evritra\VantageService\AddinSettings\";
        private readonly RegistryKey _root;

        private AddinSetting(RegistryKey root)
        {
            _root = root;
        }

        public static AddinSetting CurrentUser { get; } = new AddinSetting(Registry.CurrentUser);

        public static AddinSetting LocalMachine { get; } = new AddinSetting(Registry.LocalMachine);

        private static string KeyPath =>
            SettingsKey + (AddinEnvironment.AddinName ?? AppDomain.CurrentDomain.FriendlyName);

        public string Read(string key)
        {
            using (var regKey = _root.OpenSubKey(KeyPath))
            {
                return regKey?.GetValue(key)?.ToString();
            }
        }

        public bool Write(string key, string value)
        {
            try
            {
                using (var regKey = _root.CreateSubKey(KeyPath))
                {
                    regKey.SetValue(key, value ?? string.Empty);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool Delete(string key)
        {
            try
            {
                using (var regKey = _root.OpenSubKey(KeyPath, true))
                {
                    regKey?.DeleteValue(key, false);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
