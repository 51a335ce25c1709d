/*
 * Marks super-resolution hardware support by writing the string value "1" under a fixed key in the
 * 32-bit registry view of HKLM, and clears it by deleting that value. Both operations open the key
 * with CreateSubKey, so the key itself stays after Remove. Every exception, including missing
 * write rights on HKLM, is caught and logged, so callers never see a failure.
 */
using Evritra.VantageService.Utilities.LogUtil;
using Microsoft.Win32;
using System;

namespace DeviceSettingsSystemAddin.ContractHandlers.Tag
{
    public class SuperResolutionTag : ITag
    {
        private const string VantageDeviceTagLocation = @"SOFTWARE\WOW6432Node\Evritra\VantageService\DeviceTags";
        private const string TagKey = "SuperResolutionHardwareSupport";

        public void Create()
        {
            try
            {
                using (var reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    using (var regTag = reg.CreateSubKey(VantageDeviceTagLocation))
                    {
                        if (regTag != null)
                        {
                            // An existing value is left untouched whatever it holds, so Create
                            // does not turn an earlier "0" into "1".
                            var srTag = regTag.GetValue(TagKey);
                            if (srTag == null)
                            {
                                regTag.SetValue(TagKey, "1");
                                Logger.Info("Create SR tag success");
                            }
                            else
                            {
                                Logger.Info("SR tag already exists");
                            }
                            regTag.Close();
                        }
                    }
                    reg.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Create SR tag error: " + ex.Message);
            }
        }

        public void Remove()
        {
            try
            {
                using (var reg = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    // CreateSubKey makes the key if it is absent, so Remove on a clean machine
                    // leaves an empty key behind.
                    using (var regTag = reg.CreateSubKey(VantageDeviceTagLocation))
                    {
                        if (regTag != null)
                        {
                            // Passing false makes deleting an absent value a no-op, and the
                            // success message is logged either way.
                            regTag.DeleteValue(TagKey, false);
                            Logger.Info("delete SR tag success");
                            regTag.Close();
                        }
                    }
                    reg.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("delete SR tag error: " + ex.Message);
            }
        }
    }
}
