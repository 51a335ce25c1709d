/*
 * Reads a string value from the registry: first from HKEY_LOCAL_MACHINE when asked, then from
 * HKEY_USERS or HKEY_CURRENT_USER.
 */
using Microsoft.Win32;

namespace Evritra.Account.SSO.Utilities
{
    internal class RegistryAccess
    {
        /// <summary>
        /// Reads a string value from the Registry
        /// </summary>
        /// <param name="name">Key Name</param>
        /// <param name="keyname">Registry Path</param>
        /// <param name="HKLM">Local Machine</param>
        /// <param name="HKU">Current User</param>
        /// <returns></returns>
        public static string ReadStringValueFromRegistry(string name, string keyname, bool HKLM = false, bool HKU = false)
        {
            string result = null; ;

            RegistryKey hklmKey = null;
            try
            {
                if (HKLM)
                {
                    // OpenSubKey opens read-only and returns null for a missing path, which leaves
                    // result null.
                    hklmKey = Registry.LocalMachine.OpenSubKey(keyname);
                    if (hklmKey != null)
                    {
                        // A value of another type, such as a DWORD, fails the 'as string' cast and
                        // counts as absent.
                        result = hklmKey.GetValue(name) as string;
                    }

                    // Returning here still runs the finally block, so the key is closed.
                    if (result != null)
                        return result;
                }
            }
            catch
            {
                //this catch left blank intentionally
            }
            finally
            {
                if (hklmKey != null)
                {
                    hklmKey.Close();
                }
            }

            // Reached when HKLM is false or the machine lookup found nothing. With HKLM true and a
            // missing value, the same path is then tried under HKEY_CURRENT_USER, or under
            // HKEY_USERS when HKU is set.
            RegistryKey rk = null;
            try
            {
                if (HKU)
                {
                    // Subkeys of HKEY_USERS are per-user hives, so keyname must begin with one,
                    // such as a user's SID.
                    rk = Registry.Users.OpenSubKey(keyname);
                    if (rk != null)
                    {
                        result = rk.GetValue(name) as string;
                    }
                }
                else
                {
                    rk = Registry.CurrentUser.OpenSubKey(keyname);
                    if (rk != null)
                    {
                        result = rk.GetValue(name) as string;
                    }
                }
            }
            catch
            {
                //this catch left blank intentionally
            }
            finally
            {
                if (rk != null)
                {
                    rk.Close();
                }
            }

            // Null when neither lookup produced a string; exceptions from either lookup are
            // swallowed.
            return result;
        }
    }
}
