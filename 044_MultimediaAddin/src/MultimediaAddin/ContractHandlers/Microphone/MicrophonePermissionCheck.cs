/*
 * Decides whether microphone capture is allowed by reading the Windows capability consent store in
 * the registry. GetDetailedMicrophonePermission reads four consent values in a fixed order and
 * parses each into the nested MicrophonePermission enum: machine-wide under HKLM, per-user under
 * HKCU, per-user for non-packaged desktop apps, and per-app from one of two package keys. The
 * final expression short-circuits, so IsBaiYingInstalled is consulted only when the first three
 * are Allow and the app-level value is not. Nothing is cached, so every call rereads the registry.
 */
using MultimediaAddin.ContractHandlers.Microphone;
using Evritra.VantageService.Utilities;
using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace MultimediaAddin.ContractHandlers.Microphone
{
    /// <summary>
    /// Has only static members, so callers use GetDetailedMicrophonePermission without creating an
    /// instance.
    /// </summary>
    public class MicrophonePermissionCheck
    {
        /// <summary>
        /// Read from both HKLM (step 1) and HKCU (step 2), and in each case the key's "Value"
        /// string is what gets parsed.
        /// </summary>
        private const string microphone_path = @"SOFTWARE\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\microphone";
        /// <summary>
        /// The NonPackaged subkey under the current user. Unlike the other keys, an absent value
        /// here leaves its result at Allow.
        /// </summary>
        private const string desktopApp_path = @"Software\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\microphone\NonPackaged";
        /// <summary>
        /// Read first. vantageBeta_path is opened only if this key yields no parseable value.
        /// </summary>
        private const string vantage_path = @"SOFTWARE\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\microphone\E046963F.EvritraCompanion_k1h2ywk1493x8";
        private const string vantageBeta_path = @"SOFTWARE\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\microphone\E046963F.EvritraCompanionBeta_k1h2ywk1493x8";
        /// <summary>
        /// Prefix for the uninstall keys. Each entry of baiying_path_value is appended directly, so
        /// the trailing backslash is required.
        /// </summary>
        private const string baiying_path = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\";
        private const string valueItem = "Value";

        /// <summary>
        /// The existence of any one of these subkeys is enough for IsBaiYingInstalled to return
        /// true.
        /// </summary>
        static List<string> baiying_path_value = new List<string>()
        { @"{8465B8DC-186B-4A1E-BFE2-AECE1E9BB000}_is1",
           @"{8465B8DC-186B-4A1E-BFE2-AECE1E9BB5A9}_is1",
           @"{8465B8DC-186B-4A1E-BFE2-AECE1E9BB001}_is1",
           @"{8465B8DC-186B-4A1E-BFE2-AECE1E9BB002}_is1"
                };

        // Check whether Baiying is installed
        private static bool IsBaiYingInstalled()
        {
            bool ret = false;

            // Stops at the first subkey that opens. OpenSubKey returns null for an absent key, so
            // absent entries are skipped, and an empty list would give false.
            foreach (string item in baiying_path_value)
            {
                string path = baiying_path + item;
                using (var result = Registry.LocalMachine.OpenSubKey(path))
                {
                    if (result != null)
                    {
                        LogUtil.Logger.Info("Baiying is installed!");
                        ret = true;
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns true only when the device, privacy and desktop-app values are all Allow and
        /// either the app value is Allow or IsBaiYingInstalled finds a key. Example: HKLM Allow,
        /// HKCU Allow, NonPackaged absent (stays Allow), app key Deny, no uninstall key found: the
        /// result is false.
        /// </summary>
        public static bool GetDetailedMicrophonePermission()
        {
            // Null means no parseable value was found. A null never equals Allow, so an absent
            // device, privacy or app value makes the check fail.
            MicrophonePermission? result_Devices = new MicrophonePermission?();
            MicrophonePermission? result_Privacy = new MicrophonePermission?();
            // Starts at Allow, so only an explicit non-Allow value in the NonPackaged key can turn
            // this check off.
            MicrophonePermission? result_Desktops = new MicrophonePermission?(MicrophonePermission.Allow);
            MicrophonePermission? result_Vantage = new MicrophonePermission?();

            // An exception in any step skips all later steps. Results already read are kept, and
            // the remaining ones stay at their starting values.
            try
            {
                // 1. HKLM,$(Microphone_Path) - Setting from "Device" page
                RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                if (baseKey != null)
                {
                    RegistryKey microphoneDev_key = baseKey.OpenSubKey(microphone_path, false);
                    if (microphoneDev_key != null)
                    {
                        object o = microphoneDev_key.GetValue(valueItem);
                        if (o != null)
                        {
                            // Parsing ignores case, and Enum.TryParse also accepts numeric
                            // strings, so both "allow" and "1" give Allow. An unrecognized name is
                            // logged and the result keeps its starting value.
                            if (Enum.TryParse(o.ToString(), true, out MicrophonePermission result))
                            {
                                result_Devices = result;
                            }
                            else
                            {
                                LogUtil.Logger.Info(string.Format("Unexpect value {0} of HKLM\\{1}", o, microphoneDev_key.Name));
                            }
                        }
                        microphoneDev_key.Close();
                    }
                    baseKey.Close();
                }
                else
                {
                    LogUtil.Logger.Info("Cannot open HKLM registry hive!");
                }

                // 2. HKCU,$(Microphone_Path) - Setting from "Privacy popup"
                baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                if (baseKey != null)
                {
                    RegistryKey microphonePrivacy_key = baseKey.OpenSubKey(microphone_path, false);
                    if (microphonePrivacy_key != null)
                    {
                        object o = microphonePrivacy_key.GetValue(valueItem);
                        if (o != null)
                        {
                            if (Enum.TryParse(o.ToString(), true, out MicrophonePermission result))
                            {
                                result_Privacy = result;
                            }
                            else
                            {
                                LogUtil.Logger.Info(string.Format("Unexpect value {0} of HKCU\\{1}", o, microphonePrivacy_key.Name));
                            }
                        }
                        microphonePrivacy_key.Close();
                    }
                    baseKey.Close();
                }
                else
                {
                    LogUtil.Logger.Info("Cannot open HKCU registry hive!");
                }

                // 3. HKCU,$(Microphone_Path_DesktopApps) - Setting from "Privacy popup / Let Desktop apps Access your microphone" toggle
                baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                if (baseKey != null)
                {
                    RegistryKey microphoneDesktopApp_key = baseKey.OpenSubKey(desktopApp_path, false);
                    if (microphoneDesktopApp_key != null)
                    {
                        object o = microphoneDesktopApp_key.GetValue(valueItem);
                        if (o != null)
                        {
                            if (Enum.TryParse(o.ToString(), true, out MicrophonePermission result))
                            {
                                result_Desktops = result;
                            }
                            else
                            {
                                LogUtil.Logger.Info(string.Format("Unexpect value {0} of HKCU\\{1}", o, microphoneDesktopApp_key.Name));
                            }
                        }
                        microphoneDesktopApp_key.Close();
                    }
                    baseKey.Close();
                }
                else
                {
                    LogUtil.Logger.Info("Cannot open HKCU registry hive!");
                }

                // 4.1 HKCU,$(Microphone_Path_Vantage_Product) - Setting from "Privacy popup / Let apps Access your microphone"
                //    Either #4.1 or #4.2 being <Allow> is enough for the last check.
                baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                if (baseKey != null)
                {
                    RegistryKey vantageProdApp_key = baseKey.OpenSubKey(vantage_path, false);
                    if (vantageProdApp_key != null)
                    {
                        object o = vantageProdApp_key.GetValue(valueItem);
                        if (o != null)
                        {
                            if (Enum.TryParse(o.ToString(), true, out MicrophonePermission result))
                            {
                                result_Vantage = result;
                            }
                            else
                            {
                                LogUtil.Logger.Info(string.Format("Unexpect value {0} of HKCU\\{1}", o, vantageProdApp_key.Name));
                            }
                        }
                        vantageProdApp_key.Close();
                    }
                    baseKey.Close();
                }
                else
                {
                    LogUtil.Logger.Info("Cannot open HKCU registry hive!");
                }

                // 4.2 HKCU,$(Microphone_Path_Vantage_Beta)
                if (result_Vantage == null)
                {
                    baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                    if (baseKey != null)
                    {
                        RegistryKey vantageBetaApp_key = baseKey.OpenSubKey(vantageBeta_path, false);
                        if (vantageBetaApp_key != null)
                        {
                            object o = vantageBetaApp_key.GetValue(valueItem);
                            if (o != null)
                            {
                                if (Enum.TryParse(o.ToString(), true, out MicrophonePermission result))
                                {
                                    result_Vantage = result;
                                }
                                else
                                {
                                    LogUtil.Logger.Info(string.Format("Unexpect value {0} of HKCU\\{1}", o, vantageBetaApp_key.Name));
                                }
                            }
                            vantageBetaApp_key.Close();
                        }
                        baseKey.Close();
                    }
                    else
                    {
                        LogUtil.Logger.Info("Cannot open HKCU registry hive!");
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("location permission:" + ex.Message);
            }
            // Nullable results that stayed null format as empty text, so an unread value shows as
            // a blank in this log line.
            LogUtil.Logger.Info(string.Format("device: {0} service: {1} desktop: {2} vantage: {3}", result_Devices, result_Privacy,
                result_Desktops, result_Vantage));

            // && is evaluated left to right and stops at the first false, so the uninstall-key
            // probe runs only when the first three values are Allow and the app value is not.
            return result_Devices == MicrophonePermission.Allow &&
                result_Privacy == MicrophonePermission.Allow &&
                result_Desktops == MicrophonePermission.Allow &&
                (result_Vantage == MicrophonePermission.Allow || IsBaiYingInstalled());
        }

        /// <summary>
        /// Numeric registry strings map through these numbers; for example "3" parses to Deny.
        /// </summary>
        public enum MicrophonePermission
        {
            Allow = 1,
            Prompt = 2,
            Deny = 3,
        }
    }
}
