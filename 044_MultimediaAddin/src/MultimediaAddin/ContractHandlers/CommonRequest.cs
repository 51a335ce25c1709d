/*
 * Helpers for an add-in. RequestKeepAlive calls AddinEnvironment.RequestKeepAlive or
 * CancelKeepAlive depending on the alive status that AppScenarioAgent reports. Other helpers
 * remove fixed keys and values under the current-user hive and read or write typed
 * HKEY_CURRENT_USER values. Every registry helper except DeletedPluginsRegKey catches, logs and
 * swallows its exceptions, so a caller gets back a default value or nothing happens. Booleans are
 * stored as DWORDs of 1 or 0 and read back as true for any value above zero. GetRandomNumber draws
 * a cryptographic random value below a given bound.
 */
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.LogUtil;
using Microsoft.Win32;
using MultimediaAddin.ContractHandlers;
using MultimediaAddin.ContractHandlers.AppScenario;
using System;
using System.Security.Cryptography;
using System.Text;

namespace MultimediaAddin.ContractHandlers
{
    public class CommonRequest
    {
        /// <summary>
        /// Held around the status check and the matching request or cancel, so that for callers in
        /// this class the two steps act as one and two callers cannot interleave them.
        /// </summary>
        static object _lock = new object();
        const string ImcReceiveEvents = @"ImController.Privilege.ReceiveEvents";

        public static void RequestKeepAlive()
        {
            try
            {
                lock (_lock)
                {
                    if (GetAllAliveStatus())
                    {
                        AddinEnvironment.RequestKeepAlive();
                        Logger.Info("Request Keep Alive");
                    }
                    else
                    {
                        AddinEnvironment.CancelKeepAlive();
                        Logger.Info("Cancel Keep Alive");
                    }
                }
            }catch(Exception ex)
            {
                // A failure here, including one from the status query, is only logged; the caller
                // is never told.
                Logger.Error("request keep alive: " + ex.Message);
            }
        }

        private static bool GetAllAliveStatus()
        {
            return AppScenarioAgent.GetAliveStatus();
        }

        public static void DeletedPluginsRegKey()
        {
            // Passing false makes a missing key a no-op. With no try block, any other failure,
            // such as denied access, reaches the caller and skips the deletions after it.
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Evritra\ImController\PluginData\DolbyAudioPlugin", false);
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Evritra\ImController\PluginData\EvritraAppScenarioPlugin", false);
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Evritra\ImController\PluginData\EvritraAudioPlugin", false);
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Evritra\ImController\PluginData\EvritraCameraPlugin", false);
        }

        public static void RemoveFeatureRegKey()
        {
            try
            {
                // The key is opened writable because DeleteValue needs write access. A missing key
                // leaves nothing to remove.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Evritra\VantageService\AddinData\MultimediaAddin\Dolby", true))
                {
                    if (key != null)
                    {
                        // Passing false skips an absent value instead of throwing.
                        key.DeleteValue("ECourseStatus", false);
                        key.DeleteValue("VoIPEnabled", false);
                        key.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("RemoveFeatureRegKey Exception: " + ex.Message);
            }
        }

        public static bool CreateRegKey(string path)
        {
            try
            {
                // CreateSubKey also opens a key that already exists, so repeating the call with
                // the same path still returns true. False only comes from a null key or a caught
                // failure.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(path))
                {
                    if (key != null)
                    {
                        key.Close();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("CreateRegKey failed: " + path + ex.Message);
            }

            return false;
        }

        public static Int32 ReadRegDword(string path, string item, int defaultValue=0)
        {
            int ret = defaultValue;
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
                {
                    if (key != null)
                    {
                        // GetValue returns defaultValue when the value is missing. A value of
                        // another type, such as a string, fails the Int32 cast, and the catch
                        // keeps defaultValue. For example, ReadRegDword(p, "x", 5) with no key at
                        // all returns 5.
                        ret = (Int32)key.GetValue(item, defaultValue);
                        key.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("ReadRegDword failed: " + item + ex.Message);
            }

            return ret;
        }

        public static bool ReadRegBool(string path, string item, bool defaultValue = false)
        {
            int defaultDword = defaultValue ? 1 : 0;
            // Any DWORD above zero is true, so a stored 2 reads true, while 0 or a value that
            // reads as negative Int32 (0xFFFFFFFF becomes -1) reads false.
            return ReadRegDword(path, item, defaultDword) > 0 ? true : false;
        }

        public static string ReadRegString(string path, string item)
        {
            string ret = string.Empty;
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path))
                {
                    if (key != null)
                    {
                        // A missing value yields the empty default. A non-string value throws on
                        // the cast, and the catch also leaves the result empty.
                        ret = (string)key.GetValue(item, string.Empty);
                        key.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("ReadRegString failed: " + ex.Message);
            }

            return ret;
        }

        public static void WriteRegDword(string path, string item, Int32 result)
        {
            try
            {
                // CreateSubKey builds the whole path when needed, so a write never depends on an
                // earlier CreateRegKey call.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(path))
                {
                    if (key != null)
                    {
                        // Passing an Int32 to SetValue stores a DWORD, which ReadRegDword casts
                        // back.
                        key.SetValue(item, result);
                        key.Close();
                        Logger.Info("Update Reg Key: " + item + " to: " + result.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("WriteRegDword failed: " + ex.Message);
            }
        }

        public static void WriteRegBool(string path, string item, bool value)
        {
            // Stored as 1 or 0 so that both ReadRegBool and ReadRegDword can read the value back.
            int dwordValue = value ? 1 : 0;
            WriteRegDword(path, item, dwordValue);
        }

        public static void WriteRegString(string path, string item, string value)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(path))
                {
                    if (key != null)
                    {
                        key.SetValue(item, value);
                        key.Close();
                        Logger.Info("Update Reg Key: " + item + " to: " + value);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("WriteRegString failed: " + ex.Message);
            }
        }

        public static Int32 GetRandomNumber(Int32 nMaxValue)
        {
            // 2000 is returned only when the draw fails. For example, an nMaxValue of 0 makes the
            // remainder throw DivideByZeroException, which the empty catch swallows.
            Int32 nRand = 2000;
            try
            {
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    byte[] randomNumber = new byte[4];
                    rng.GetBytes(randomNumber);
                    // Four random bytes form an unsigned 32-bit number. Its remainder by a
                    // positive nMaxValue lies in 0..nMaxValue-1. For example, 4,000,000,007 with
                    // nMaxValue 10 gives 7.
                    return (int)(BitConverter.ToUInt32(randomNumber, 0) % nMaxValue);
                }
            }
            catch (Exception)
            {
            }
            return nRand;
        }
    }
}
