/*
 * Collects device and add-in state as lists of key/value capability entries, and supplies the JSON
 * request/response types, a command dispatcher and a telemetry logger that work alongside them.
 * The local checks read the file system under CommonApplicationData, the registry, installed
 * packages, running processes and device tags. Three methods instead ask a service over the shared
 * RPC client for capability metrics and unpack its JSON reply. RequestDispatcher routes incoming
 * contract/command pairs to handlers through a static two-level map. EventLogger is a lazily
 * created singleton that sends the collected data as telemetry events under a name chosen per
 * target app.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.TelemetryClient;
using Windows.Management.Deployment;
using Windows.ApplicationModel;
using DeviceSettingsHeartbeatAddin;
using Microsoft.Win32;
using Newtonsoft.Json;
namespace DeviceSettingsHeartbeatAddin
{
    public partial class HeartBeatMetrics
    {
        /// <summary>
        /// Builds the toolbar part of the metrics, with each value being a bool turned into the
        /// string "True" or "False". The install status is read first because three of the four
        /// base entries come from it. The ThinkPad-only driver entry and the two conflict entries,
        /// added only when the toolbar COM class is not registered, are appended after the four
        /// base entries.
        /// </summary>
        private static List<HeartbeatMetrics.Model.Power.Capability> GetToolbarInfoMetrics()
        {
            var isQuickSettingExeInstalled = false;
            var needRebootToCompleteInstallation = false;
            var isToolbarCompletelyInstalled = false;

            // Fills the three locals in place; if it fails partway, any flag it had not yet set
            // stays false.
            GetToolbarInstallStatus(ref isQuickSettingExeInstalled, ref isToolbarCompletelyInstalled, ref needRebootToCompleteInstallation);

            var toolbarInfoList = new List<HeartbeatMetrics.Model.Power.Capability>
            {
                new HeartbeatMetrics.Model.Power.Capability
                {
                    Key = "IsIdeaNotebookAddinInstalled",
                    Value = IsIdeaNotebookAddinInstalled().ToString()
                },
                new HeartbeatMetrics.Model.Power.Capability
                {
                    Key = "IsQuickSettingExeInstalled",
                    Value = isQuickSettingExeInstalled.ToString()
                },
                new HeartbeatMetrics.Model.Power.Capability
                {
                    Key = "IsToolbarCompletelyInstalled",
                    Value = isToolbarCompletelyInstalled.ToString()
                },
                new HeartbeatMetrics.Model.Power.Capability
                {
                    Key = "NeedRebootToCompleteInstallation",
                    Value = needRebootToCompleteInstallation.ToString()
                },
            };

            // The PowerMgr process check applies only to ThinkPad-branded devices, so other brands
            // return one entry fewer.
            if (DeviceInformation.Device.Smbios.Brand == DeviceInformation.Smbios.Model.BrandType.ThinkPad)
            {
                toolbarInfoList.Add(new HeartbeatMetrics.Model.Power.Capability
                {
                    Key = "IsPowerNBatteryDriverRunning",
                    Value = IsPowerNBatteryDriverRunning().ToString()
                });
            }

            // When the toolbar's CLSID key is missing, PC Manager and commercial Vantage are
            // reported, which adds two entries to the list.
            if (!IsToolbarAddinRegistered())
            {
                toolbarInfoList.Add(new HeartbeatMetrics.Model.Power.Capability
                {
                    Key = "IsPCManagerInstalled",
                    Value = IsConflictWithPCManager().ToString()
                });

                toolbarInfoList.Add(new HeartbeatMetrics.Model.Power.Capability
                {
                    Key = "IsCommercialVantageInstalled",
                    Value = IsCommercialVantageInstalled().ToString()
                });
            }
            return toolbarInfoList;
        }

        /// <summary>
        /// Always returns the battery widget entry, and adds the settings widget entry only when
        /// the battery widget manifest exists. IsBatteryWidgetAddinInstalled is evaluated twice, so
        /// each call checks the file again.
        /// </summary>
        private static List<HeartbeatMetrics.Model.Power.Capability> GetBatteryWidgetInfoMetrics()
        {
            var batteryWidgetInfoList = new List<HeartbeatMetrics.Model.Power.Capability>
            {
                new HeartbeatMetrics.Model.Power.Capability
                {
                    Key = "IsBatteryWidgetAddinInstalled",
                    Value = IsBatteryWidgetAddinInstalled().ToString(),
                }
            };

            if (IsBatteryWidgetAddinInstalled())
            {
                batteryWidgetInfoList.Add(new HeartbeatMetrics.Model.Power.Capability
                {
                    Key = "IsSettingsWidgetAddinInstalled",
                    Value = IsSettingsWidgetAddinInstalled().ToString()
                });
            }
            return batteryWidgetInfoList;
        }

        /// <summary>
        /// Asks the VisionProtection contract for its capability metrics and returns the
        /// deserialized list. It returns null when there is no reply, when the error code counts as
        /// the service RPC being unavailable, or when the payload is null.
        /// GetPrivacyProtectionMetrics and GetCVDSPZeroTouchMetrics follow the same steps and
        /// differ only in the contract and the label passed to UpdateCancelLabel.
        /// </summary>
        private static List<HeartbeatMetrics.Model.Power.Capability> GetECMMetrics()
        {
            HeartBeatMetrics.Request request = new HeartBeatMetrics.Request
            {
                Contract = "SystemManagement.VisionProtection",
                Command = "Get-CapabilityMetrics"
            };
            // Sends the serialized Request; Payload is never set here, so it is serialized as
            // null.
            string result = _rpcClient.MakeRequest(request.ToJson());
            LogUtil.Logger.Info("Response for [" + request.Contract + "]: [" + request.Command + "]" + Environment.NewLine + "request:" + Environment.NewLine + request.Payload + "response:" + Environment.NewLine + result + Environment.NewLine);

            if (result != null)
            {
                // The reply is parsed as a Response envelope; the capability list itself is a
                // second JSON document held as a string in Payload.
                int errorCode = HeartBeatMetrics.Serialization<HeartBeatMetrics.Response>.FromJson(result).ErrorCode;

                if (IsServiceRPCNotAavailable(errorCode))
                {
                    // Records the error code with this method's name before returning, so the
                    // caller gets null rather than a partial list.
                    UpdateCancelLabel(errorCode, "GetECMMetrics");
                    return null;
                }

                string payload = HeartBeatMetrics.Serialization<HeartBeatMetrics.Response>.FromJson(result).Payload;
                if (payload != null)
                {
                    // The payload is expected to be a MetricsCapabilityList; if it deserializes to
                    // null, the null-conditional returns null instead of throwing.
                    var tmpSettingList = JsonConvert.DeserializeObject<Model.BatteryMgmt.MetricsCapabilityList>(payload);
                    return tmpSettingList?.CapabilityList;
                }
            }
            return null;
        }
        /// <summary>
        /// Same request-and-unpack flow as GetECMMetrics, aimed at the PrivacyProtection contract.
        /// </summary>
        private static List<HeartbeatMetrics.Model.Power.Capability> GetPrivacyProtectionMetrics()
        {
            HeartBeatMetrics.Request request = new HeartBeatMetrics.Request
            {
                Contract = "SystemManagement.PrivacyProtection",
                Command = "Get-CapabilityMetrics"
            };
            string result = _rpcClient.MakeRequest(request.ToJson());
            LogUtil.Logger.Info("Response for [" + request.Contract + "]: [" + request.Command + "]" + Environment.NewLine + "request:" + Environment.NewLine + request.Payload + "response:" + Environment.NewLine + result + Environment.NewLine);

            if (result != null)
            {
                int errorCode = HeartBeatMetrics.Serialization<HeartBeatMetrics.Response>.FromJson(result).ErrorCode;

                if (IsServiceRPCNotAavailable(errorCode))
                {
                    UpdateCancelLabel(errorCode, "GetPrivacyProtectionMetrics");
                    return null;
                }

                string payload = HeartBeatMetrics.Serialization<HeartBeatMetrics.Response>.FromJson(result).Payload;
                if (payload != null)
                {
                    var tmpSettingList = JsonConvert.DeserializeObject<Model.BatteryMgmt.MetricsCapabilityList>(payload);
                    return tmpSettingList?.CapabilityList;
                }
            }
            return null;
        }
        /// <summary>
        /// Same request-and-unpack flow as GetECMMetrics, aimed at the ZeroTouch contract.
        /// </summary>
        private static List<HeartbeatMetrics.Model.Power.Capability> GetCVDSPZeroTouchMetrics()
        {
            HeartBeatMetrics.Request request = new HeartBeatMetrics.Request
            {
                Contract = "SystemManagement.ZeroTouch",
                Command = "Get-CapabilityMetrics"
            };
            string result = _rpcClient.MakeRequest(request.ToJson());
            LogUtil.Logger.Info("Response for [" + request.Contract + "]: [" + request.Command + "]" + Environment.NewLine + "request:" + Environment.NewLine + request.Payload + "response:" + Environment.NewLine + result + Environment.NewLine);

            if (result != null)
            {
                int errorCode = HeartBeatMetrics.Serialization<HeartBeatMetrics.Response>.FromJson(result).ErrorCode;

                if (IsServiceRPCNotAavailable(errorCode))
                {
                    UpdateCancelLabel(errorCode, "GetCVDSPZeroTouchMetrics");
                    return null;
                }

                string payload = HeartBeatMetrics.Serialization<HeartBeatMetrics.Response>.FromJson(result).Payload;
                if (payload != null)
                {
                    var tmpSettingList = JsonConvert.DeserializeObject<Model.BatteryMgmt.MetricsCapabilityList>(payload);
                    return tmpSettingList?.CapabilityList;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the two-letter ISO code for the current region. It takes the first specific
        /// culture whose region English name contains the current region's English name. For a
        /// current region named "Germany", the matched region gives "DE".
        /// </summary>
        private static string GetRegionCodeOfHomeGeographic()
        {
            // Cultures are enumerated lazily, and each one builds a RegionInfo from its name.
            var allRegions = CultureInfo.GetCultures(CultureTypes.SpecificCultures).Select(x => new RegionInfo(x.Name));
            var currentRegion = RegionInfo.CurrentRegion.EnglishName;
            // Matching is a substring test on English names in culture enumeration order, so the
            // first match wins.
            var twoLetterISORegionName = allRegions.FirstOrDefault(region => region.EnglishName.Contains(currentRegion)).TwoLetterISORegionName;

            return twoLetterISORegionName;
        }

        /// <summary>
        /// Returns true only when all three hold: the PcManager registry key exists, the home
        /// region code is "cn" (in any case), and the SMBIOS brand is Evritra or MOTO. Any
        /// exception inside the try leaves the flags that were not yet set as false, so the result
        /// is then false.
        /// </summary>
        private static bool IsConflictWithPCManager()
        {
            var isPCManagerInstalled = false;
            bool isRegionCN = false;
            bool isCN_CNZhTP = false;

            try
            {
                string registryKey = @"SOFTWARE\WOW6432Node\Evritra\PcManager";
                // The key is opened through the 32-bit registry view of HKLM, and its mere
                // presence counts as installed.
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    using (RegistryKey key = baseKey.OpenSubKey(registryKey))
                    {
                        if (key != null)
                        {
                            isPCManagerInstalled = true;
                        }
                    }
                }

                var homeRegion = GetRegionCodeOfHomeGeographic();
                // Ordinal, case-insensitive comparison, so "CN" and "cn" both match.
                isRegionCN = EqualOrdinalIgnoreCase(homeRegion, "cn");

                var brandType = DeviceInformation.Device.Smbios.Brand;
                isCN_CNZhTP = (brandType == DeviceInformation.Smbios.Model.BrandType.Evritra) || (brandType == DeviceInformation.Smbios.Model.BrandType.MOTO);
            }
            catch (Exception)
            {
            }
            return isPCManagerInstalled && isRegionCN && isCN_CNZhTP;
        }

        /// <summary>
        /// Looks up the given package family for the current user; an empty user SID string means
        /// the current user to PackageManager.
        /// </summary>
        private static bool IsCommercialVantageInstalled()
        {
            var isCommercialVantagePackageFound = false;

            var commercialVantagePackageFamilyName = "E046963F.EvritraSettingsforEnterprise_k1h2ywk1493x8";
            var packageManager = new PackageManager();
            // Any package found in that family counts as installed, whatever its version.
            var packages = packageManager.FindPackagesForUser(string.Empty, commercialVantagePackageFamilyName).ToArray();
            if (packages.Any())
            {
                isCommercialVantagePackageFound = true;
            }
            return isCommercialVantagePackageFound;
                }

        /// <summary>
        /// Treats the presence of the toolbar's CLSID key under HKEY_CLASSES_ROOT, opened
        /// read-only, as registration. No values inside the key are checked.
        /// </summary>
        private static bool IsToolbarAddinRegistered()
        {
            var isToolbarAddinRegistered = false;
            var ToolbarCLSID = @"CLSID\\{E303DE81-073F-438A-B0D3-11C27526F607}";
            using (var subKey = Registry.ClassesRoot.OpenSubKey(ToolbarCLSID, false))
            {
                if (subKey != null)
                {
                    isToolbarAddinRegistered = true;
                    subKey.Close();
                }
            }

            return isToolbarAddinRegistered;
        }
        
        /// <summary>
        /// An add-in counts as installed when its AddinManifest.xml exists. For
        /// "BatteryWidgetAddin" the path is
        /// CommonApplicationData\Evritra\Vantage\Addins\BatteryWidgetAddin\AddinManifest.xml. No
        /// other file in the folder is checked.
        /// </summary>
        private static bool IsAddinInstalled(string addinName)
        {
            var isAddinInstalled = false;
            var manifestPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Evritra\\Vantage\\Addins\\" + addinName + "\\AddinManifest.xml";
            if (File.Exists(manifestPath))
            {
                isAddinInstalled = true;
            }
            return isAddinInstalled;
        }
        
        private static bool IsIdeaNotebookAddinInstalled()
        {
            return IsAddinInstalled("IdeaNotebookAddin");
        }
        
        private static bool IsBatteryWidgetAddinInstalled()
        {
            return IsAddinInstalled("BatteryWidgetAddin");
        }

        private static bool IsSettingsWidgetAddinInstalled()
        {
            return IsAddinInstalled("SettingsWidgetAddin");
        }
        
        /// <summary>
        /// Reports whether any process named PowerMgr is running; GetProcessesByName takes the name
        /// without the .exe extension.
        /// </summary>
        private static bool IsPowerNBatteryDriverRunning()
        {
            var proceses = Process.GetProcessesByName("PowerMgr");
            if (proceses == null) { return false; }
            return proceses.Length == 0 ? false : true;
            }

        /// <summary>
        /// Reads the active toolbar version from device tags. The "EvritraBatteryGaugeAddin" tag is
        /// preferred over "InstalledAddin_EvritraBatteryGaugeAddin". It returns an empty string
        /// when neither tag is present, when there are no tags, or when an exception is thrown.
        /// </summary>
        private static string GetToolbarCurActiveVersion()
        {
            string ver = string.Empty;
            try
            {
                Dictionary<string, string> deviceTags = DeviceInformation.Device.Tag.DeviceTags;

                if (deviceTags.Count > 0)
                {

                    string activeVerIdcacke = "EvritraBatteryGaugeAddin";
                    string activeVerIdcore = "InstalledAddin_EvritraBatteryGaugeAddin";

                    if (deviceTags.ContainsKey(activeVerIdcacke))
                    {
                        ver = deviceTags[activeVerIdcacke];
                    }
                    else if (deviceTags.ContainsKey(activeVerIdcore))
                    {
                        ver = deviceTags[activeVerIdcore];
                    }
                }
            }
            catch (Exception)
            {
            }

            return ver;
        }

        /// <summary>
        /// Decides whether a reboot is needed. This requires a version-folder count above 1 and a
        /// non-empty active version, the active version must differ from the highest folder
        /// version, and either QuickSettingEx.exe or ShowBatteryLowToastNotification.exe must be
        /// missing from the active version's folder. Example: count 2, active "1.2", highest "1.3",
        /// QuickSettingEx.exe missing from the 1.2 folder gives true. The same inputs with the
        /// active version at "1.3" give false.
        /// </summary>
        private static bool NeedRebootToInstallToolbar(int nVersionFolderCount, string strVerionDest)
        {
            bool bNeedReboot = false;

            string activeVer = GetToolbarCurActiveVersion();

            if (nVersionFolderCount > 1 && activeVer != string.Empty)
            {
                string verDestDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Evritra\\Vantage\\Addins\\EvritraBatteryGaugeAddin\\" + activeVer;
                string quickSettingExePath = verDestDir + "\\QuickSettingEx.exe";
                string showBatteryNotificationExePath = verDestDir + "\\ShowBatteryLowToastNotification.exe";
                // Both executables are looked for in the active version's folder, not in the
                // highest one that GetToolbarDirInfo found.
                bNeedReboot = (activeVer != strVerionDest) && (!File.Exists(quickSettingExePath) || !File.Exists(showBatteryNotificationExePath));
            }

            return bNeedReboot;
        }

        /// <summary>
        /// Scans the EvritraBatteryGaugeAddin folder for version-named subfolders and returns,
        /// through the ref parameters, the path and version string of the highest one. It returns
        /// false if any step throws, such as a folder name that Version cannot parse. In that case
        /// the outputs keep whatever values were set before the exception.
        /// </summary>
        private static bool GetToolbarDirInfo(ref string strDirDest, ref string strVerionDest, ref int nVersionFolderCount)
        {
            try
            {
                strDirDest = string.Empty;
                strVerionDest = string.Empty;
                nVersionFolderCount = 0;

                string strOlderVersionDest = string.Empty;
                Version maxVersion = null;
                string strSystemDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Evritra\\Vantage\\Addins\\EvritraBatteryGaugeAddin";
                if (Directory.Exists(strSystemDir))
                {
                    DirectoryInfo folder = new DirectoryInfo(strSystemDir);
                    // nVersionFolderCount goes up only when a folder beats the current maximum, so
                    // its value depends on enumeration order. Folders "1.0" then "2.0" give 2,
                    // while "2.0" then "1.0" give 1.
                    foreach (DirectoryInfo subFolder in folder.GetDirectories())
                    {
                        string strVersion = subFolder.Name;
                        if ((!string.IsNullOrWhiteSpace(strVersion)) && (strVersion != ".") && (strVersion != ".."))
                        {
                            strOlderVersionDest = subFolder.FullName;
                            Version v = new Version(strVersion);
                            if (maxVersion == null || maxVersion < v)
                            {
                                maxVersion = v;
                                strDirDest = strOlderVersionDest;
                                nVersionFolderCount++;
                            }
                        }
                    }
                }

                if (strDirDest == string.Empty)
                {
                    strDirDest = strOlderVersionDest;
                }

                // Empty when no version folder was found, which also makes
                // NeedRebootToInstallToolbar compare the active version against "".
                strVerionDest = maxVersion?.ToString() ?? "";

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Combines the directory scan, the manifest check and a set of file checks to fill the
        /// three status flags. The return value of GetToolbarDirInfo is not checked, so a failed
        /// scan leaves strDirDest empty and the file paths are built from that. Returns false only
        /// if an exception is thrown here.
        /// </summary>
        private static bool GetToolbarInstallStatus(ref bool isQuickSettingExeInstalled, ref bool isToolbarCompletelyInstalled, ref bool needRebootToCompleteInstallation)
        {
            try
            {
                string strDirDest = string.Empty;
                string strVerionDest = string.Empty;
                int nVersionFolderCount = 0;

                GetToolbarDirInfo(ref strDirDest, ref strVerionDest, ref nVersionFolderCount);

                bool isEvritraBatteryGaugeAddinInstalled = IsAddinInstalled("EvritraBatteryGaugeAddin");

                //check whether "QuickSettingEx.exe" existed on the target download folder
                string quickSettingExePath = strDirDest + @"\QuickSettingEx.exe";
                // QuickSettingEx.exe counts only when the add-in manifest also exists.
                isQuickSettingExeInstalled = isEvritraBatteryGaugeAddinInstalled && File.Exists(quickSettingExePath);

                //check whether toolbar package has been completely installed for x64
                string toolbarAddinPath = strDirDest + @"\EvritraBatteryGaugeAddin.dll";
                string batteryPackagePath = strDirDest + @"\x64\EvritraBatteryGaugePackage.dll";
                string qsHelperExePath = strDirDest + @"\x64\QSHelper.exe";

                string dataDirInDest = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Evritra\Vantage\AddinData\EvritraBatteryGaugeAddin";
                // Complete installation requires the manifest, the AddinData folder, and all four
                // files in the highest version folder, including the two x64 binaries.
                if (isEvritraBatteryGaugeAddinInstalled
                    && Directory.Exists(dataDirInDest)
                    && File.Exists(quickSettingExePath)
                    && File.Exists(toolbarAddinPath)
                    && File.Exists(batteryPackagePath)
                    && File.Exists(qsHelperExePath))
                {
                    isToolbarCompletelyInstalled = true;
                }

                // Computed last, from the count and version string produced by the directory scan
                // above.
                needRebootToCompleteInstallation = NeedRebootToInstallToolbar(nVersionFolderCount, strVerionDest);

                return true;
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Appends an entry keyed addinName + "Version", valued from the "InstalledAddin_" +
        /// addinName device tag. For "MultimediaAddin" the key is "MultimediaAddinVersion". Nothing
        /// is added when the tag is missing.
        /// </summary>
        private static void GetAddinVersion(string addinName, ref List<HeartbeatMetrics.Model.Power.Capability> capaList)
        {
            Dictionary<string, string> deviceTags = DeviceInformation.Device.Tag.DeviceTags;
            if (deviceTags.Count > 0)
            {
                string tagName = "InstalledAddin_" + addinName;
                if (deviceTags.ContainsKey(tagName))
                {
                    string tagValue = deviceTags[tagName];
                    capaList.Add(new HeartbeatMetrics.Model.Power.Capability { Key = addinName + "Version", Value = tagValue });
                }
            }
        }

        /// <summary>
        /// Queries five add-ins in a fixed order, so the list holds at most five entries, in that
        /// order, and skips any add-in whose tag is missing.
        /// </summary>
        private static List<HeartbeatMetrics.Model.Power.Capability> GetAllAddinsVersions()
        {
            var addinsVersionList = new List<HeartbeatMetrics.Model.Power.Capability>();
            GetAddinVersion("EvritraBatteryGaugeAddin", ref addinsVersionList);
            GetAddinVersion("IdeaNotebookAddin", ref addinsVersionList);
            GetAddinVersion("MultimediaAddin", ref addinsVersionList);
            GetAddinVersion("BatteryWidgetAddin", ref addinsVersionList);
            GetAddinVersion("SettingsWidgetAddin", ref addinsVersionList);
            return addinsVersionList;
        }
        /// <summary>
        /// JSON envelope returned by the service. ErrorCode and Payload are what the
        /// capability-metrics methods read, and Payload carries a second JSON document as a string.
        /// </summary>
        [JsonObject("response")]
        public sealed class Response : Serialization<Response>
        {
            [JsonProperty("type")]
            public ResponseType Type { get; set; }

            [Obsolete("Percentage is deprecated, Only for SUPlugin in the time being.")]
            [JsonProperty("percentage")]
            public int Percentage { get; set; }

            [JsonProperty("errorcode")]
            public int ErrorCode { get; set; }

            [JsonProperty("errordesc")]
            public string ErrorDesc { get; set; }

            [JsonProperty("payload")]
            public string Payload { get; set; }
            
        }
        /// <summary>
        /// Result marks a final reply and Progress marks an intermediate one.
        /// </summary>
        public enum ResponseType
        {
            Result,
            Progress
        }

        /// <summary>
        /// Base class that gives each envelope type a static FromJson for T and an instance ToJson.
        /// SerializeObject receives the object itself, so its runtime type's properties are
        /// written.
        /// </summary>
        public abstract class Serialization<T>
        {
            public static T FromJson(string jsonPayload)
            {
                return JsonConvert.DeserializeObject<T>(jsonPayload);
            }

            public string ToJson()
            {
                return JsonConvert.SerializeObject(this);
            }

            [ExcludeFromCodeCoverage]
            public string ToIntentedJson()
            {
                return JsonConvert.SerializeObject(this, Formatting.Indented);
            }
        }
        /// <summary>
        /// The doubled braces are format escapes. Formatting "x" gives {"settings_list": [x]}.
        /// </summary>
        private static string _SettingsStatesFormat = "{{\"settings_list\": [{0}]}}";
        /// <summary>
        /// Produces one entry with a trailing comma. For name "a" and value "1" it gives
        /// {"name":"a","value":"1"},. Joined entries therefore end in a comma.
        /// </summary>
        private static string _SettingsFormat = "{{\"name\":\"{0}\",\"value\":\"{1}\"}},";
        /// <summary>The readers of one batch run in parallel tasks and all add here, so Add takes a lock.</summary>
        private sealed class LockedDictionary : Dictionary<string, string>
        {
            /// <summary>
            /// The new modifier only hides Dictionary.Add. Calls made through a Dictionary-typed
            /// reference, or through the indexer, do not take this lock, and a duplicate key still
            /// throws ArgumentException.
            /// </summary>
            public new void Add(string key, string value) { lock (this) { base.Add(key, value); } }
        }
        /// <summary>
        /// thinkPowerInformation fills this dictionary with BatteryChargeThreshold keys, one set of
        /// three per queried battery index.
        /// </summary>
        private static LockedDictionary _settingsDictionary = new LockedDictionary();
        private static LockedDictionary _baiyingSettingsDic = new LockedDictionary();
        private static LockedDictionary _seSettingsDictionary = new LockedDictionary();

        public HeartBeatMetrics()
        {
        }
        /// <summary>
        /// One static client carries every Get-CapabilityMetrics request made in this file.
        /// </summary>
        private static GarneVel.RpcClient _rpcClient = new GarneVel.RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");

        private static CancellationTokenSource _CancelTokenSrc = null;
        private static int _cancelCollectionTaskLabel = 0;
        private static object _MetricsLock = new object();
        private static bool isThink = false;
        private static bool isSMode = false;
        private static bool isARM = false;

        private static bool _bSendVanMetrics = false;
        private static bool _bSendBaiyingMetrics = false;

        /// <summary>
        /// Outgoing envelope. Contract and Command select the service handler, and Payload carries
        /// any arguments as a string.
        /// </summary>
        [JsonObject("request")]
        public sealed class Request : Serialization<Request>
        {
            [JsonProperty("contract")]
            public string Contract { get; set; }

            [JsonProperty("command")]
            public string Command { get; set; }

            [JsonProperty("payload")]
            public string Payload { get; set; }          
        }

        /// <summary>
        /// SettingList and SRSettingList read the same "settingList" JSON name. They differ only in
        /// whether each value is an int or a string.
        /// </summary>
        public sealed class SettingList : Serialization<SettingList>
        {
            [JsonProperty("settingList")]
            public List<Setting> SettingListItem { get; set; }
        }

        public sealed class SRSettingList : Serialization<SRSettingList>
        {
            [JsonProperty("settingList")]
            public List<SRSetting> SettingListItem { get; set; }
        }

        public sealed class Setting : Serialization<Setting>
        {
            [JsonProperty("key")]
            public string Key { get; set; }

            [JsonProperty("value")]
            public int Value { get; set; }
        }

        public sealed class SRSetting : Serialization<SRSetting>
        {
            [JsonProperty("key")]
            public string Key { get; set; }

            [JsonProperty("value")]
            public string Value { get; set; }
        }

        /// <summary>
        /// IsRunning is kept as a string exactly as it appears in the JSON, not parsed to a bool.
        /// </summary>
        public sealed class BatteryWidgetHostStatusResponse : Serialization<BatteryWidgetHostStatusResponse>
        {
            [JsonProperty("IsRunning")]
            public string IsRunning { get; set; }
        }

        /// <summary>
        /// Records charge-threshold settings per battery through the ThinkPower RPC client. Being
        /// async void, callers cannot await it, and its exceptions are only logged inside the catch
        /// here.
        /// </summary>
        private async void thinkPowerInformation()
        {
            try
            {
                var deviceBatteries = await Windows.Devices.Enumeration.DeviceInformation.FindAllAsync(Windows.Devices.Power.Battery.GetDeviceSelector());

                if (deviceBatteries != null)
                {
                    int size = 0;
                    LogUtil.Logger.Info(string.Format("think battery {0}", deviceBatteries.Count));
                    ThinkPowerClient.RpcClient powerRpcClient = new ThinkPowerClient.RpcClient();
                    if (powerRpcClient.ClientInitialize() == 0)
                    {
                        // Battery indexes are 1-based. size counts how many status updates
                        // returned 0, not which indexes succeeded.
                        for (int i = 1; i <= deviceBatteries.Count; i++)
                        {
                            int ret = powerRpcClient.UpdateSmartBatteryStatus(i);
                            LogUtil.Logger.Info(string.Format("power update smart battery status {0}", ret));
                            if (ret == 0)
                            {
                                size++;
                            }
                        }

                        bool supported = false;
                        bool enable = false;
                        int start = 0;
                        int stop = 0;
                        // Thresholds are read for indexes 1 through size. With two batteries where
                        // only the second update succeeds, size is 1 and only index 1 is queried.
                        for (int i = 1; i <= size; i++)
                        {
                            // The same four locals are reused across iterations, so a call that
                            // leaves them untouched repeats the previous battery's values.
                            powerRpcClient.ClientGetChargeThreshold(i, ref supported, ref enable, ref start, ref stop);
                            if (supported)
                            {
                                // Each supported battery adds three keys. Running this again
                                // without clearing the dictionary throws on the duplicate keys,
                                // and the catch below logs it.
                                _settingsDictionary.Add(string.Format("Features.HardwareSettings.Power.BatteryChargeThreshold.{0}.CustomToggleButton", i), enable ? "On" : "Off");
                                _settingsDictionary.Add(string.Format("Features.HardwareSettings.Power.BatteryChargeThreshold.{0}.StartValueComboBox", i), start.ToString());
                                _settingsDictionary.Add(string.Format("Features.HardwareSettings.Power.BatteryChargeThreshold.{0}.StopValueComboBox", i), stop.ToString());
                            }
                        }

                    }
                    else
                    {
                        LogUtil.Logger.Info("Power rpc client init failed");
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("ThinkBatteryInformation Exception: " + e.Message);
            }
        }
    }

    [ExcludeFromCodeCoverage]
    public static class RequestDispatcher
    {
        /// <summary>
        /// Handlers take the raw payload string and an optional callback for progress responses.
        /// </summary>
        public delegate Evritra.VantageService.Utilities.Contract.Response CommandHandler(string payload, Action<Evritra.VantageService.Utilities.Contract.Response> progressCallback = null);

        public static readonly Dictionary<string, Dictionary<string, CommandHandler>> ContractHandlerMap;

        /// <summary>
        /// Looks up the contract, then the command. It returns the handler's response, a 404 "not
        /// supported" response when either lookup misses, or a response carrying the exception's
        /// HResult and message when anything throws.
        /// </summary>
        public static Evritra.VantageService.Utilities.Contract.Response HandleRequest(Evritra.VantageService.Utilities.Contract.Request req, Action<Evritra.VantageService.Utilities.Contract.Response> progressCallback = null)
        {
            try
            {
                if (ContractHandlerMap.ContainsKey(req.Contract)
                    && ContractHandlerMap[req.Contract].ContainsKey(req.Command))
                {
                    return ContractHandlerMap[req.Contract][req.Command](req.Payload, progressCallback);
                }

                return new Evritra.VantageService.Utilities.Contract.Response
                {
                    ErrorDesc = req.Contract + "-" + req.Command + " is not supported",
                    ErrorCode = 404,
                    Type = Evritra.VantageService.Utilities.Contract.ResponseType.Result
                };
            }
            catch (Exception ex)
            {
                return new Evritra.VantageService.Utilities.Contract.Response
                {
                    ErrorCode = ex.HResult,
                    ErrorDesc = ex.Message
                };
            }
        }

        /// <summary>
        /// The static constructor fills the map before its first use; only the FileAssistantTag
        /// contract with its Enable and Delete commands is registered.
        /// </summary>
        static RequestDispatcher()
        {
            ContractHandlerMap = new Dictionary<string, Dictionary<string, CommandHandler>>
            {
                {
                    "DeviceSettingsHeartbeat.FileAssistantTag", new Dictionary<string, CommandHandler>
                    {
                        ["Enable-FileAssistantTag"] = Entry.FileAssistantTag.EnableFileAssitantTagHandler,
                        ["Delete-FileAssistantTag"] = Entry.FileAssistantTag.DeleteFileAssitantTagHandler
                    }
                }
            };
        }
    }
}
namespace DeviceSettingsHeartbeatAddin.Services
{
    [ExcludeFromCodeCoverage]
    internal class EventLogger
    {
        /// <summary>
        /// Chooses the telemetry event name in Log. None maps to no name.
        /// </summary>
        public enum MetricsApp
        {
            Vantage,
            Baiying,
            SE,
            None
        }

        private readonly TelemetryLogger _companionTelemetryLogger;

        private static EventLogger g_eventLogger;
        private static object g_lockObj = new object();
        private const string TelemetryProductName = "EvritraBatteryGaugePackage";

        private const string SettingsStatesInfo = "settings_states_info";
        private const string BaiyingSettingsStatesInfo = "baiying_settings_states_info";
        private const string SESettingsStatesInfo = "se_settings_states_info";
        private const string SettingsCapabilityInfo = "settings_capability_info";

        /// <summary>
        /// Private so that instances come only from Instance, and the telemetry logger is created
        /// once with this assembly's version.
        /// </summary>
        private EventLogger()
        {
            _companionTelemetryLogger = new TelemetryLogger(TelemetryProductName, EvritraBatteryGaugePackageVersion, "TELEMETRY_SITE_ID");
        }

        /// <summary>
        /// Creates the single instance on first access, and the lock keeps concurrent first calls
        /// from creating two.
        /// </summary>
        public static EventLogger Instance
        {
            get
            {
                lock (g_lockObj)
                {
                    if (g_eventLogger == null)
                    {
                        g_eventLogger = new EventLogger();
                    }
                    return g_eventLogger;
                }
            }
        }

        private static string EvritraBatteryGaugePackageVersion
        {
            get
            {
                //Get version number
                if (_evritraBatteryGaugePackageversion == null)
                {
                    _evritraBatteryGaugePackageversion = typeof(EventLogger).Assembly?.GetName()?.Version?.ToString();
                }
                return _evritraBatteryGaugePackageversion ?? "0.0.0.0";
            }
        }

        private static string _evritraBatteryGaugePackageversion;

        /// <summary>
        /// Sends userEvent wrapped as an object with a single data property under the event name
        /// chosen by metricsApp. Reading .Result waits for the send to finish, and any exception,
        /// including one wrapped by the task, is logged as an error rather than thrown.
        /// </summary>
        public void Log(string userEvent, MetricsApp metricsApp)
        {
            try
            {
                string metricsSettingApp = null;
                switch (metricsApp)
                {
                    case MetricsApp.Vantage:
                        metricsSettingApp = SettingsStatesInfo;
                        break;
                    case MetricsApp.Baiying:
                        metricsSettingApp = BaiyingSettingsStatesInfo;
                        break;
                    case MetricsApp.SE:
                        metricsSettingApp = SESettingsStatesInfo;
                        break;
                    default:
                        break;
                }

                // For MetricsApp.None, metricsSettingApp is still null when it is passed as the
                // event name.
                bool bHasSentTelemetry = _companionTelemetryLogger.LogEvent(metricsSettingApp, new { data = userEvent }).Result;
                if (!bHasSentTelemetry)
                {
                    LogUtil.Logger.Info("EventLogger: was NOT logged");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("EventLogger: Exception while logging a telemetry event: " + ex.Message);
            }

        }

        /// <summary>
        /// log supported capability info
        /// </summary>
        public void LogCapability(DeviceSettingsHeartbeatAddin.Model.BatteryMgmt.MetricsCapabilityList list)
        {
            try
            {

                bool bHasSentTelemetry = _companionTelemetryLogger.LogEvent(SettingsCapabilityInfo, list).Result;
                if (!bHasSentTelemetry)
                {
                    LogUtil.Logger.Info("EventLogger: was NOT logged");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("EventLogger: Exception while logging a telemetry event: " + ex.Message);
            }

        }
    }
}
