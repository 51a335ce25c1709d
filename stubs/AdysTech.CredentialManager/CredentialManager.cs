// Replacement for the package AdysTech.CredentialManager (not served here), which wraps the Windows
// Credential Manager. Only the members the code calls: SaveCredentials, GetCredentials, RemoveCredentials.
// Credentials are kept for the process's user, as the Windows store keeps them: one key per target under
// HKCU\Software\AdysTech.CredentialManager, the password sealed with DPAPI for the current user.
using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace AdysTech.CredentialManager
{
    public static class CredentialManager
    {
        private const string StoreKey = @"Software\AdysTech.CredentialManager";

        public static bool SaveCredentials(string target, NetworkCredential credential)
        {
            if (string.IsNullOrEmpty(target) || credential == null)
                throw new ArgumentNullException(target == null ? nameof(target) : nameof(credential));
            using (var key = Registry.CurrentUser.CreateSubKey(StoreKey + "\\" + target))
            {
                key.SetValue("UserName", credential.UserName ?? string.Empty);
                key.SetValue("Password", ProtectedData.Protect(Encoding.Unicode.GetBytes(credential.Password ?? string.Empty), null, DataProtectionScope.CurrentUser), RegistryValueKind.Binary);
            }
            return true;
        }

        /// <summary>Returns null when no credential is stored under the target, as the package does.</summary>
        public static NetworkCredential GetCredentials(string target)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(StoreKey + "\\" + target))
            {
                if (key == null || !(key.GetValue("Password") is byte[] sealedPassword))
                    return null;
                var password = Encoding.Unicode.GetString(ProtectedData.Unprotect(sealedPassword, null, DataProtectionScope.CurrentUser));
                return new NetworkCredential((string)key.GetValue("UserName", string.Empty), password);
            }
        }

        public static bool RemoveCredentials(string target)
        {
            using (var store = Registry.CurrentUser.OpenSubKey(StoreKey, true))
            {
                if (store?.OpenSubKey(target) == null)
                    return false;
                store.DeleteSubKeyTree(target);
                return true;
            }
        }
    }
}
