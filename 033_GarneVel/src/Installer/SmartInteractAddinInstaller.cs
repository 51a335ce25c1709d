/*
 * Manages one per-user registry value holding the ECM support hotkey flag: Install seeds it with 1
 * when it is absent, and Uninstall removes it. Both use the same key path and value name, and both
 * log failures instead of rethrowing them.
 */
using System;
using System.ComponentModel.Composition;
using GarneVel.Addin;
using LogUtil = Evritra.VantageService.Utilities.LogUtil;
using Microsoft.Win32;

namespace GarneVel.Installer
{
    /// <summary>
    /// The MEF export lets a composition container discover this class as an IAddinInstallation.
    /// </summary>
    [Export(typeof(IAddinInstallation))]
    public class SmartInteractAddinInstaller: IAddinInstallation
    {
        private static string addinRegPath = @"Software\Evritra\VantageService\AddinData\SmartInteractAddin\ECM";
        private static string regECMSupportHotkey = "ECMSupportHotkey";

        public void Install(string previousVersion)
        {
            try
            {
                using (RegistryKey subKey = Registry.CurrentUser.CreateSubKey(addinRegPath))
                {
                    if (subKey != null)
                    {
                        // A value that is already present, such as 0, is kept on reinstall.
                        if (subKey.GetValue(regECMSupportHotkey) is null)
                        {
                            // The int is stored as a REG_DWORD.
                            subKey.SetValue(regECMSupportHotkey, 1);
                        }
                        subKey.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, so the caller never sees it.
                LogUtil.Logger.Error("SmartInteractAddinInstaller：UpdateRegValue exception: " + ex.Message);
            }
        }

        public void Uninstall()
        {
            try
            {
                // OpenSubKey returns null when the key is missing, and then nothing is done.
                using (RegistryKey subKey = Registry.CurrentUser.OpenSubKey(addinRegPath, true))
                {
                    if (subKey != null)
                    {
                        // Passing false stops an exception when the value is absent. The key
                        // itself remains.
                        subKey.DeleteValue(regECMSupportHotkey, false);
                        subKey.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("SmartInteractAddinInstaller：Uninstall Delete RegValue exception: " + ex.Message);
            }
        }
    }
}
