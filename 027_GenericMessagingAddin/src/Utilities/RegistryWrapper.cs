/*
 * Opens a registry key from a full path that begins with a hive name. It looks in the 32-bit view
 * first, then in the 64-bit view, and creates the key only when asked and neither view has it.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GenericMessagingAddin.Utilities
{
    class RegistryWrapper
    {
        private static readonly IReadOnlyDictionary<string, RegistryHive> RootKeyDictionary = new Dictionary<string, RegistryHive>()
        {
            { "HKEY_CLASSES_ROOT", RegistryHive.ClassesRoot },
            { "HKEY_CURRENT_USER", RegistryHive.CurrentUser },
            { "HKEY_LOCAL_MACHINE", RegistryHive.LocalMachine },
            { "HKEY_USERS", RegistryHive.Users },
            { "HKEY_CURRENT_CONFIG", RegistryHive.CurrentConfig }
        };

        /// <summary>
        /// Lookup that never creates a missing key.
        /// </summary>
        public static RegistryKey LocateKey(string registryKeyPath)
        {
            return LocateKey(registryKeyPath, false);
        }

        public static RegistryKey LocateKey(string registryKeyPath, bool createIfNotExists, bool writable = false)
        {
            // A null, empty or whitespace path throws ArgumentNullException.
            if (string.IsNullOrWhiteSpace(registryKeyPath))
            {
                throw new ArgumentNullException("registryPath");
            }

            Func<RegistryView, RegistryHive, string, bool, RegistryKey> openBaseKeyFunc = (registryView, hive, subkeyPath, create) =>
            {
                RegistryKey baseRk = RegistryKey.OpenBaseKey(hive, registryView);
                // writable applies to keys opened here; a key made by CreateSubKey comes from that
                // call instead.
                RegistryKey rk = baseRk.OpenSubKey(subkeyPath, writable);
                if (rk == null && create)
                {
                    rk = baseRk.CreateSubKey(subkeyPath);
                }

                return rk;
            };

            // The hive prefix match is case-sensitive, so hive names must be upper case; an
            // unknown prefix gives null. Example: "HKEY_LOCAL_MACHINE\SOFTWARE\Foo" gives hive
            // LocalMachine and, once leading separators are trimmed, subkey "SOFTWARE\Foo".
            KeyValuePair<string, RegistryHive> rootKey = RootKeyDictionary.FirstOrDefault(m => registryKeyPath.StartsWith(m.Key));
            if (rootKey.Key == null)
            {
                return null;
            }

            string subKeyPath = registryKeyPath.Remove(0, rootKey.Key.Length).TrimStart('\\', '/');
            // Both lookups pass create as false, so a key can only be created in the Default view
            // below.
            RegistryKey retKey = openBaseKeyFunc.Invoke(RegistryView.Registry32, rootKey.Value, subKeyPath, false) ??
                openBaseKeyFunc.Invoke(RegistryView.Registry64, rootKey.Value, subKeyPath, false);
            if (retKey == null && createIfNotExists)
            {
                retKey = openBaseKeyFunc.Invoke(RegistryView.Default, rootKey.Value, subKeyPath, true);
            }

            return retKey;
        }
    }
}
