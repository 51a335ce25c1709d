/*
 * An abstraction over registry key operations that mirrors RegistryKey members, though the open
 * and create methods still return the concrete RegistryKey type.
 */
using Microsoft.Win32;

namespace DeviceSettingsSystemAddin.Mock.Registry
{
    public interface IRegistryKey
    {
        RegistryKey OpenBaseKey(RegistryHive hKey, RegistryView view);
        RegistryKey OpenSubKey(string name);
        RegistryKey CreateSubKey(string subkey);
        void Close();
        object GetValue(string name, object defaultValue);
        void SetValue(string name, object value);

    }
}
