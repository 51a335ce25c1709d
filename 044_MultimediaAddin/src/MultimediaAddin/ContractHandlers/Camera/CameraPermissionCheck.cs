/*
 * Reads Windows webcam consent values from the registry and turns them into CameraPermission
 * values. Both public readers start the same way: they read the machine-wide value under HKLM,
 * then the current user's value under HKCU, falling back to the older DeviceAccess key.
 * GetDetailedCameraPermission then reads the non-packaged desktop setting and three packaged-app
 * keys. One of those falls back to a path built from a package SID that GetCompanionPackageSSID
 * finds. Each successful key open also records its path in the public static str fields, which all
 * callers share. Exceptions inside the readers are caught and logged rather than thrown.
 */
using Evritra.VantageService.Utilities.LogUtil;
using Microsoft.Win32;
using System;
using System.Linq;

namespace MultimediaAddin.ContractHandlers.Camera
{
    public class CameraPermissionCheck
    {
        /// <summary>
        /// Registry text is parsed by name, ignoring case, so "Deny" or "deny" gives Deny.
        /// Enum.TryParse also accepts numeric text, so "1" gives Allow.
        /// </summary>
        public enum CameraPermission
        {
            Allow = 1,
            Prompt = 2,
            Deny = 3
        }

        /// <summary>
        /// Parent of the per-package keys under HKLM. GetCompanionPackageSSID searches the names of
        /// its children.
        /// </summary>
        static string REGKEY_PRE_FOR_PACKAGE_SSID = @"SOFTWARE\Microsoft\SecurityManager\CapAuthz\ApplicationsEx\";
        static string REGVAL_FOR_PACKAGE_SSID = @"PackageSid";
        /// <summary>
        /// Recomputed on every read, so each access walks HKLM again through
        /// GetCompanionPackageSSID. When no SID is found, the prefix is joined straight to the
        /// suffix, leaving a doubled backslash between them.
        /// </summary>
        public static string LocationForCompanionRegKey_RS3
        {
            get
            {
                return REGKEY_PRE_FOR_CAMERA_OF_COMPANION_RS3 + GetCompanionPackageSSID() + REGKEY_SUF_FOR_CAMERA_OF_COMPANION_RS3;
            }
        }

        /// <summary>
        /// Read from HKLM through the 64-bit view. The other webcam keys are read from HKCU through
        /// the 32-bit view.
        /// </summary>
        public static string REGKEY_CAMERA_FOR_SYSTEM_RS4 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\webcam";
        /// <summary>
        /// Every value name is Value. The separate fields only pair each value name with its key.
        /// </summary>
        static string REGVAL_CAMERA_FOR_SYSTEM_RS4 = @"Value";

        public static string REGKEY_CAMERA_FOR_CURRENT_USER_RS4 = @"Software\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\webcam";
        static string REGVAL_CAMERA_FOR_CURRENT_USER_RS4 = @"Value";

        /// <summary>
        /// Per-user key, used only when the ConsentStore webcam value above is missing or its text
        /// does not parse.
        /// </summary>
        public static string REGKEY_CAMERA_FOR_CURRENT_USER_RS3 = @"Software\Microsoft\Windows\CurrentVersion\DeviceAccess\Global\{E5323777-F976-4f5b-9B55-B94699C46E44}";
        static string REGVAL_CAMERA_FOR_CURRENT_USER_RS3 = @"Value";

        /// <summary>
        /// Read only by GetDetailedCameraPermission. If the key is absent, the desktop result stays
        /// Allow.
        /// </summary>
        public static string REGKEY_CAMERA_FOR_DESKTOP_APP_RS4 = @"Software\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\webcam\NonPackaged";
        static string REGVAL_CAMERA_FOR_DESKTOP_APP_RS4 = @"Value";

        /// <summary>
        /// This key and the two below are read only when at least one of the three packages checked
        /// through InstallationChecker is installed.
        /// </summary>
        public static string REGKEY_CAMERA_OF_COMPANION_RS4 = @"Software\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\webcam\E046963F.EvritraCompanion_k1h2ywk1493x8";
        static string REGVAL_CAMERA_FOR_COMPANION_RS4 = @"Value";


        public static string REGKEY_CAMERA_OF_COMPANION_BETA_RS4 = @"Software\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\webcam\E046963F.EvritraCompanionBeta_k1h2ywk1493x8";
        static string REGVAL_CAMERA_FOR_COMPANION_BETA_RS4 = @"Value";

        public static string REGKEY_CAMERA_OF_LE_RS4 = @"Software\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\webcam\E046963F.EvritraSettingsforEnterprise_k1h2ywk1493x8";
        static string REGVAL_CAMERA_FOR_LE_RS4 = @"Value";


        /// <summary>
        /// LocationForCompanionRegKey_RS3 joins this prefix with a package SID and the suffix. That
        /// path is used only when the ConsentStore value for permission_companion gave nothing.
        /// </summary>
        public static string REGKEY_PRE_FOR_CAMERA_OF_COMPANION_RS3 = @"Software\Microsoft\Windows\CurrentVersion\DeviceAccess\";
        public static string REGKEY_SUF_FOR_CAMERA_OF_COMPANION_RS3 = @"\{E5323777-F976-4f5b-9B55-B94699C46E44}";
        static string REGVAL_CAMERA_FOR_COMPANION_RS3 = @"Value";

        /// <summary>
        /// Each field holds the path of the last key its reader managed to open. They start empty,
        /// are overwritten on every successful open and are never cleared, so a path from an
        /// earlier call can remain when a later call finds no key.
        /// </summary>
        public static string strDeviceRS = string.Empty;
        public static string strServiceRS = string.Empty;
        public static string strDesktopRS = string.Empty;
        public static string strCompanionRS = string.Empty;
        public static string strCompanionBetaRS = string.Empty;

        private static string GetCompanionPackageSSID()
        {
            string packageSsid = string.Empty;

            // Uses the default view of HKLM, unlike the explicit 64-bit view used by the
            // permission readers.
            RegistryKey root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);
            if (root != null)
            {
                RegistryKey rk0 = root.OpenSubKey(REGKEY_PRE_FOR_PACKAGE_SSID, false);
                if (rk0 != null)
                {
                    // Matching by prefix and suffix also accepts names with extra text between the
                    // two, such as the package named in REGKEY_CAMERA_OF_COMPANION_BETA_RS4. Only
                    // the first match in enumeration order is used.
                    string subKeyName = rk0.GetSubKeyNames().FirstOrDefault(x => { return x.StartsWith("E046963F.EvritraCompanion") && x.EndsWith("k1h2ywk1493x8"); });
                    if (!string.IsNullOrEmpty(subKeyName))
                    {
                        RegistryKey rkCamera = rk0.OpenSubKey(subKeyName);
                        if (rkCamera != null)
                        {
                            // The as cast gives null instead of throwing when the value is missing
                            // or not a string. The method therefore returns null in that case and
                            // string.Empty when any key or matching child is missing.
                            packageSsid = rkCamera.GetValue(REGVAL_FOR_PACKAGE_SSID) as string;
                            rkCamera.Close();
                        }
                    }
                    rk0.Close();
                }
                root.Close();
            }
            return packageSsid;
        }

        // returns camera permissions for device, current user, desktop apps, companion, companion beta and settings for enterprise
        public static Tuple<CameraPermission?, CameraPermission?, CameraPermission?, CameraPermission?, CameraPermission?, CameraPermission?> GetDetailedCameraPermission()
        {
            // A null item in the returned tuple means the key or value was missing, or its text
            // did not parse. Telling those cases apart is left to the caller, through the log.
            CameraPermission permission;

            CameraPermission? permission_memory = null;
            CameraPermission? permission_self = null;
            // Starts at Allow rather than null, so a missing NonPackaged key or value, or
            // unparseable text, still reports Allow.
            CameraPermission? permission_desktop = CameraPermission.Allow;
            CameraPermission? permission_companion = null;
            CameraPermission? permission_companion_beta = null;
            CameraPermission? permission_companion_le = null;

            // Any exception, including one from InstallationChecker or the SID lookup, stops the
            // remaining reads and falls through to the final return with whatever was filled so
            // far.
            try
            {
                // First step, check device access
                RegistryKey rk0 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                if (rk0 != null)
                {
                    RegistryKey rkCamera = rk0.OpenSubKey(REGKEY_CAMERA_FOR_SYSTEM_RS4, false);
                    if (rkCamera != null)
                    {
                        strDeviceRS = REGKEY_CAMERA_FOR_SYSTEM_RS4;
                        object objValue = rkCamera.GetValue(REGVAL_CAMERA_FOR_SYSTEM_RS4);
                        // Unlike the HKCU reads, a missing value here is not logged;
                        // permission_memory simply stays null.
                        if (objValue != null)
                        {
                            // Case-insensitive parse by name or number. A failed parse only logs
                            // and leaves the slot null.
                            if (Enum.TryParse(objValue.ToString(), true, out permission))
                            {
                                permission_memory = permission;
                            }
                            else
                            {
                                LogUtil.Logger.Info(@"Unexpect value " + objValue + @" of HKLM\" + rkCamera.Name + @"\" + REGVAL_CAMERA_FOR_SYSTEM_RS4 + @"!");
                            }
                        }
                        rkCamera.Close();
                    }
                    rk0.Close();
                }
                else
                {
                    LogUtil.Logger.Info(@"Cannot open HKLM registry hive!");
                }

                // step 2, check current-user, and could be packaged/non-packaged applications
                rk0 = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
                // The same rk0 variable is reused for the HKCU root, after the HKLM root was
                // closed above.
                if (rk0 != null)
                {
                    RegistryKey subKey = rk0.OpenSubKey(REGKEY_CAMERA_FOR_CURRENT_USER_RS4, false);
                    if (subKey != null)
                    {
                        // Recorded as soon as the key opens, even if its value then turns out to
                        // be missing or unparseable.
                        strServiceRS = REGKEY_CAMERA_FOR_CURRENT_USER_RS4;
                        object objValue = subKey.GetValue(REGVAL_CAMERA_FOR_CURRENT_USER_RS4);
                        if (objValue != null)
                        {
                            if (Enum.TryParse(objValue.ToString(), true, out permission))
                            {
                                permission_self = permission;
                            }
                            else
                            {
                                LogUtil.Logger.Info(@"Unexpect value " + objValue + @" of HKCU\" + subKey.Name + @"\" + REGVAL_CAMERA_FOR_CURRENT_USER_RS4 + @"!");
                            }
                        }
                        else
                        {
                            // A null value is logged for HKCU keys, which separates a missing
                            // value from a missing key in the log.
                            LogUtil.Logger.Info(@"Unexpect null value of HKCU\" + subKey.Name + @"\" + REGVAL_CAMERA_FOR_CURRENT_USER_RS4 + @"!");
                        }

                        subKey.Close();
                    }

                    // Use RS3 registry only when failed to get RS4 registry value and value is null
                    if (!permission_self.HasValue)
                    {
                        // Reached when the RS4 key is missing, its value is null, or its text
                        // failed to parse. strServiceRS is replaced only if this older key exists.
                        subKey = rk0.OpenSubKey(REGKEY_CAMERA_FOR_CURRENT_USER_RS3, false);
                        if (subKey != null)
                        {
                            strServiceRS = REGKEY_CAMERA_FOR_CURRENT_USER_RS3;
                            object objValue = subKey.GetValue(REGVAL_CAMERA_FOR_CURRENT_USER_RS3);
                            if (objValue != null)
                            {
                                if (Enum.TryParse(objValue.ToString(), true, out permission))
                                {
                                    permission_self = permission;
                                }
                                else
                                {
                                    LogUtil.Logger.Info(@"Unexpect value " + objValue + @" of HKCU\" + subKey.Name + @"\" + REGVAL_CAMERA_FOR_CURRENT_USER_RS3 + @"!");
                                }
                            }
                            else
                            {
                                LogUtil.Logger.Info(@"Unexpect null value of HKCU\" + subKey.Name + @"\" + REGVAL_CAMERA_FOR_CURRENT_USER_RS3 + @"!");
                            }
                            subKey.Close();
                        }
                    }

                    // desktop app
                    subKey = rk0.OpenSubKey(REGKEY_CAMERA_FOR_DESKTOP_APP_RS4, false);
                    if (subKey != null)
                    {
                        // Desktop apps have a single key and no older fallback path.
                        strDesktopRS = REGKEY_CAMERA_FOR_DESKTOP_APP_RS4;
                        object objValue = subKey.GetValue(REGVAL_CAMERA_FOR_DESKTOP_APP_RS4);
                        if (objValue != null)
                        {
                            if (Enum.TryParse(objValue.ToString(), true, out permission))
                            {
                                permission_desktop = permission;
                            }
                            else
                            {
                                LogUtil.Logger.Info(@"Unexpect value " + objValue + @" of HKCU\" + subKey.Name + @"\" + REGVAL_CAMERA_FOR_DESKTOP_APP_RS4 + @"!");
                            }
                        }
                        else
                        {
                            LogUtil.Logger.Info(@"Unexpect null value of HKCU\" + subKey.Name + @"\" + REGVAL_CAMERA_FOR_DESKTOP_APP_RS4 + @"!");
                        }

                        subKey.Close();
                    }


                    // When user doesn't install Companion/Settings for Enterprise, no need to check permission of Companion/Settings for Enterprise
                    if (!(InstallationChecker.IsPackageInstalled(InstallationChecker.VantageFamilyName)
                         || InstallationChecker.IsPackageInstalled(InstallationChecker.VantageBetaFamilyName)
                         || InstallationChecker.IsPackageInstalled(InstallationChecker.SettingsForEnterpriseFamiliyName)))
                    {
                        // Short-circuit for when none of the three packages is installed. Their
                        // slots are reported as Allow without reading their keys. The HKCU root is
                        // closed here because the close at the end is skipped. The current-user
                        // and desktop values have already been read by this point.
                        rk0.Close();

                        permission_companion = CameraPermission.Allow;
                        permission_companion_beta = CameraPermission.Allow;
                        permission_companion_le = CameraPermission.Allow;

                        return new Tuple<CameraPermission?, CameraPermission?, CameraPermission?, CameraPermission?, CameraPermission?, CameraPermission?>(permission_memory, permission_self, permission_desktop, permission_companion, permission_companion_beta, permission_companion_le);
                    }

                    subKey = rk0.OpenSubKey(REGKEY_CAMERA_OF_COMPANION_RS4, false);
                    if (subKey != null)
                    {
                        strCompanionRS = REGKEY_CAMERA_OF_COMPANION_RS4;
                        object objValue = subKey.GetValue(REGVAL_CAMERA_FOR_COMPANION_RS4);
                        if (objValue != null)
                        {
                            if (Enum.TryParse(objValue.ToString(), true, out permission))
                            {
                                permission_companion = permission;
                            }
                            else
                            {
                                LogUtil.Logger.Info(@"Unexpect value " + objValue + @" of HKCU\" + subKey.Name + @"\" + REGVAL_CAMERA_FOR_COMPANION_RS4 + @"!");
                            }
                        }
                        else
                        {
                            LogUtil.Logger.Info(@"Unexpect null value of HKCU\" + subKey.Name + @"\" + REGVAL_CAMERA_FOR_COMPANION_RS4 + @"!");
                        }

                        subKey.Close();
                    }

                    if (!permission_companion.HasValue)
                    {
                        // LocationForCompanionRegKey_RS3 is evaluated here and again on the next
                        // line, so the SID lookup in HKLM runs twice.
                        subKey = rk0.OpenSubKey(LocationForCompanionRegKey_RS3, false);
                        if (subKey != null)
                        {
                            // strCompanionRS is replaced only when this older key opens.
                            strCompanionRS = LocationForCompanionRegKey_RS3;
                            object objValue = subKey.GetValue(REGVAL_CAMERA_FOR_COMPANION_RS3);
                            if (objValue != null)
                            {
                                if (Enum.TryParse(objValue.ToString(), true, out permission))
                                {
                                    permission_companion = permission;
                                }
                                else
                                {
                                    LogUtil.Logger.Info(@"Unexpect value " + objValue + @" of HKCU\" + subKey.Name + @"\" + REGVAL_CAMERA_FOR_COMPANION_RS3 + @"!");
                                }
                            }
                            else
                            {
                                LogUtil.Logger.Info(@"Unexpect null value of HKCU\" + subKey.Name + @"\" + REGVAL_CAMERA_FOR_COMPANION_RS3 + @"!");
                            }
                            subKey.Close();
                        }
                    }

                    // permission_companion_beta and permission_companion_le have no older fallback
                    // path, so they stay null when their ConsentStore key or value is missing.
                    subKey = rk0.OpenSubKey(REGKEY_CAMERA_OF_COMPANION_BETA_RS4, false);
                    if (subKey != null)
                    {
                        strCompanionBetaRS = REGKEY_CAMERA_OF_COMPANION_BETA_RS4;
                        object objValue = subKey.GetValue(REGVAL_CAMERA_FOR_COMPANION_BETA_RS4);
                        if (objValue != null)
                        {
                            if (Enum.TryParse(objValue.ToString(), true, out permission))
                            {
                                permission_companion_beta = permission;
                            }
                            else
                            {
                                LogUtil.Logger.Info(@"Unexpect value " + objValue + @" of HKCU\" + subKey.Name + @"\" + REGVAL_CAMERA_FOR_COMPANION_BETA_RS4 + @"!");
                            }
                        }
                        else
                        {
                            LogUtil.Logger.Info(@"Unexpect null value of HKCU\" + subKey.Name + @"\" + REGVAL_CAMERA_FOR_COMPANION_BETA_RS4 + @"!");
                        }

                        subKey.Close();
                    }

                    subKey = rk0.OpenSubKey(REGKEY_CAMERA_OF_LE_RS4, false);
                    if (subKey != null)
                    {
                        strCompanionBetaRS = REGKEY_CAMERA_OF_LE_RS4;
                        object objValue = subKey.GetValue(REGVAL_CAMERA_FOR_LE_RS4);
                        if (objValue != null)
                        {
                            if (Enum.TryParse(objValue.ToString(), true, out permission))
                            {
                                permission_companion_le = permission;
                            }
                            else
                            {
                                LogUtil.Logger.Info(@"Unexpect value " + objValue + @" of HKCU\" + subKey.Name + @"\" + REGVAL_CAMERA_FOR_LE_RS4 + @"!");
                            }
                        }
                        else
                        {
                            LogUtil.Logger.Info(@"Unexpect null value of HKCU\" + subKey.Name + @"\" + REGVAL_CAMERA_FOR_LE_RS4 + @"!");
                        }

                        subKey.Close();
                    }

                    // Closes the HKCU root on the normal path; the early return above closes it
                    // itself.
                    rk0.Close();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error(@"location permission:" + ex.Message);
            }

            // Also reached after an exception. Items not yet read keep their initial values: null,
            // or Allow for desktop apps.
            return new Tuple<CameraPermission?, CameraPermission?, CameraPermission?, CameraPermission?, CameraPermission?, CameraPermission?>(permission_memory, permission_self, permission_desktop, permission_companion, permission_companion_beta, permission_companion_le);
        }

        /// <summary>
        /// Follows the same first two steps as GetDetailedCameraPermission and returns only the
        /// machine value and the current user's value, each null when missing or unparseable.
        /// Desktop and package keys are not read, and InstallationChecker is not called.
        /// </summary>
        public static Tuple<CameraPermission?, CameraPermission?> GetCameraPermission()
        {
            CameraPermission permission;

            CameraPermission? permission_memory = null;
            CameraPermission? permission_self = null;

            // Exceptions are caught and logged, and the method returns whatever was read before
            // the failure.
            try
            {
                RegistryKey rk0 = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                if (rk0 != null)
                {
                    RegistryKey rkCamera = rk0.OpenSubKey(REGKEY_CAMERA_FOR_SYSTEM_RS4, false);
                    if (rkCamera != null)
                    {
                        strDeviceRS = REGKEY_CAMERA_FOR_SYSTEM_RS4;
                        object objValue = rkCamera.GetValue(REGVAL_CAMERA_FOR_SYSTEM_RS4);
                        if (objValue != null)
                        {
                            if (Enum.TryParse(objValue.ToString(), true, out permission))
                            {
                                permission_memory = permission;
                            }
                            else
                            {
                                LogUtil.Logger.Info(@"Unexpect value " + objValue + @" of HKLM\" + rkCamera.Name + @"\" + REGVAL_CAMERA_FOR_SYSTEM_RS4 + @"!");
                            }
                        }
                        rkCamera.Close();
                    }
                    rk0.Close();
                }
                else
                {
                    LogUtil.Logger.Info(@"Cannot open HKLM registry hive!");
                }

                rk0 = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
                if (rk0 != null)
                {
                    RegistryKey subKey = rk0.OpenSubKey(REGKEY_CAMERA_FOR_CURRENT_USER_RS4, false);
                    if (subKey != null)
                    {
                        strServiceRS = REGKEY_CAMERA_FOR_CURRENT_USER_RS4;
                        object objValue = subKey.GetValue(REGVAL_CAMERA_FOR_CURRENT_USER_RS4);
                        if (objValue != null)
                        {
                            if (Enum.TryParse(objValue.ToString(), true, out permission))
                            {
                                permission_self = permission;
                            }
                            else
                            {
                                LogUtil.Logger.Info(@"Unexpect value " + objValue + @" of HKCU\" + subKey.Name + @"\" + REGVAL_CAMERA_FOR_CURRENT_USER_RS4 + @"!");
                            }
                        }
                        else
                        {
                            LogUtil.Logger.Info(@"Unexpect null value of HKCU\" + subKey.Name + @"\" + REGVAL_CAMERA_FOR_CURRENT_USER_RS4 + @"!");
                        }
                        subKey.Close();
                    }

                    // Use RS3 registry only when failed to get RS4 registry value and value is null
                    if (!permission_self.HasValue)
                    {
                        // Same RS3 fallback rule as in GetDetailedCameraPermission.
                        subKey = rk0.OpenSubKey(REGKEY_CAMERA_FOR_CURRENT_USER_RS3, false);
                        if (subKey != null)
                        {
                            strServiceRS = REGKEY_CAMERA_FOR_CURRENT_USER_RS3;
                            object objValue = subKey.GetValue(REGVAL_CAMERA_FOR_CURRENT_USER_RS3);
                            if (objValue != null)
                            {
                                if (Enum.TryParse(objValue.ToString(), true, out permission))
                                {
                                    permission_self = permission;
                                }
                                else
                                {
                                    LogUtil.Logger.Info(@"Unexpect value " + objValue + @" of HKCU\" + subKey.Name + @"\" + REGVAL_CAMERA_FOR_CURRENT_USER_RS3 + @"!");
                                }
                            }
                            else
                            {
                                LogUtil.Logger.Info(@"Unexpect null value of HKCU\" + subKey.Name + @"\" + REGVAL_CAMERA_FOR_CURRENT_USER_RS3 + @"!");
                            }
                            subKey.Close();
                        }
                    }

                    rk0.Close();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error(@"location permission:" + ex.Message);
            }

            return new Tuple<CameraPermission?, CameraPermission?>(permission_memory, permission_self);
        }
    }
}
