/*
 * Reads and writes single registry values in a chosen hive and view, turning every exception into
 * a fallback result instead of throwing. Readers open keys read-only, and writers create missing
 * keys on the way.
 */
using Microsoft.Win32;
using System;

namespace MultimediaAddin.ContractHandlers.Dolby.CoreDolby
{
    public static class RegistryAccess
    {
        /// <summary>
        /// True only if the key opens; a missing key or any error gives false.
        /// </summary>
        public static bool IsKeyExists(RegistryHive hive, RegistryView view, string keyPath)
        {
            bool ret = false;
            try
            {
                RegistryKey root = RegistryKey.OpenBaseKey(hive, view);
                RegistryKey psk = root.OpenSubKey(keyPath);
                if (psk != null)
                {
                    ret = true;
                }
            }
            catch (Exception)
            {
            }

            return ret;
        }

        /// <summary>
        /// Yields the literal text "NULL" when the key is missing and null when the value is
        /// missing. It yields the exception message when reading fails or the value is not a
        /// string.
        /// </summary>
        public static string GetString(RegistryHive hive, RegistryView view, string keyPath, string name)
        {
            string data = "NULL";
            try
            {
                RegistryKey root = RegistryKey.OpenBaseKey(hive, view);
                RegistryKey psk = root.OpenSubKey(keyPath);
                if (psk != null)
                {
                    data = (string)psk.GetValue(name);
                }
            }
            catch (Exception ex)
            {
                data = ex.Message;
            }

            return data;
        }

        /// <summary>
        /// CreateSubKey creates any missing part of the path, so false means the write itself
        /// failed, for example for lack of access.
        /// </summary>
        public static bool SetString(RegistryHive hive, RegistryView view, string keyPath, string name, string data)
        {
            bool isOK = false;
            try
            {
                RegistryKey root = RegistryKey.OpenBaseKey(hive, view);
                RegistryKey psk = root.CreateSubKey(keyPath);
                if (psk != null)
                {
                    psk.SetValue(name, data);
                    isOK = true;
                }
            }
            catch (Exception)
            {
            }

            return isOK;
        }

        /// <summary>
        /// -1 covers a missing key, a missing value and a value that is not a 32-bit integer, since
        /// the cast then throws. A stored -1 cannot be told apart from these cases.
        /// </summary>
        public static int GetInt(RegistryHive hive, RegistryView view, string keyPath, string name)
        {
            int data = -1;
            try
            {
                RegistryKey root = RegistryKey.OpenBaseKey(hive, view);
                RegistryKey psk = root.OpenSubKey(keyPath);
                if (psk != null)
                {
                    data = (int)psk.GetValue(name);
                }
            }
            catch (Exception)
            {
            }

            return data;
        }

        /// <summary>
        /// A boxed int is written as a REG_DWORD, the type GetInt can read back.
        /// </summary>
        public static bool SetInt(RegistryHive hive, RegistryView view, string keyPath, string name, int data)
        {
            bool isOK = false;
            try
            {
                RegistryKey root = RegistryKey.OpenBaseKey(hive, view);
                RegistryKey psk = root.CreateSubKey(keyPath);
                if (psk != null)
                {
                    psk.SetValue(name, data);
                    isOK = true;
                }
            }
            catch (Exception)
            {
            }

            return isOK;
        }
    }
}
