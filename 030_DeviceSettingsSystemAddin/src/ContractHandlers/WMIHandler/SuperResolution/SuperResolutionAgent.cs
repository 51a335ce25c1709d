/*
 * Decides whether super resolution (SR) should be on and switches it through native wrappers
 * chosen by CPU platform. The decision weighs the power source, the firmware status, the hardware
 * driver version, the registry toggle and which listed player processes are open. The player
 * start/stop, power change and firmware change handlers all feed OnEventHandleSrStatus or
 * CheckSrStatus, which end in InvokeIntelApi. InvokeIntelApi forces SR off on battery, and
 * DoInvokeIntelApi skips calls that would repeat the last successful state. GetCpuPlatform must
 * resolve the platform before any switch, because an unresolved platform makes InvokeIntelApi
 * refuse to call. Settings and flags persist in HKLM through the 32-bit registry view via
 * GetInfoFromReg and SetInfoToReg.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Management;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using GarneVel.Dependency;
using GarneVel.Dependency.SuperResolution;
using System.Windows.Forms;
using Evritra.VantageService.Utilities.EventHub;
using Evritra.VantageService.Utilities.EventHub.Subscription.SubArgs;
using Evritra.VantageService.Utilities.EventHub.EventArgs;
using Evritra.VantageService.Utilities.LogUtil;
using DeviceSettingsSystemAddin.ContractHandlers.Tag;
using DeviceSettingsSystemAddin.ContractHandlers.WMIHandler.SuperResolution.Extension;
using DeviceSettingsSystemAddin.Mock.IO;
using System.IO;
using DeviceSettingsSystemAddin.Event;
using Evritra.VantageService.Utilities;

namespace DeviceSettingsSystemAddin.ContractHandlers.WMIHandler.SuperResolution
{
    public class SuperResolutionAgent
    {
        #region Constant Values
        /// <summary>
        /// Lowest hardware driver version accepted by GetLocalIsSupported, compared component by
        /// component: 25.20.100.7300 passes, while 25.20.99.9999 fails because its third part, 99,
        /// is below 100.
        /// </summary>
        private const string DriverTargetVersion = "25.20.100.7212";
        /// <summary>
        /// Package family names passed to AppExtention.CheckSingleAppInstalled;
        /// GetVantageIsInstallation checks the consumer name first and then the beta name.
        /// </summary>
        private const string ConsumerVantagePfn = "E046963F.EvritraCompanion_k1h2ywk1493x8";
        private const string CommercialVantagePfn = "E046963F.EvritraSettingsforEnterprise_k1h2ywk1493x8";
        private const string VantageBetaPfn = "E046963F.EvritraCompanionBeta_k1h2ywk1493x8";

        /// <summary>
        /// Holds the SRState, SRAutoEnableTrigger and OperaIsAlreadyRemoved values, always opened
        /// through the 32-bit registry view.
        /// </summary>
        private const string AddinRegPath = "SOFTWARE\\Evritra\\VantageService\\DeviceSettingsSystemAddin";           // Registry subpath for device setting card

        // REG for SR Installer
        private const string SRVersionPath = "SOFTWARE\\WOW6432Node\\Evritra\\VantageService\\SuperResolution";      // Registry subpath for SR status

        // 百应：安装包Pfn，安装包验签Pfn，卸载Reg
        private const string BaiyingAppPfn = "E046963F.EvritraBaiYing_k1h2ywk1493x8";
        /// <summary>
        /// Checked as a separate candidate with the "!App" suffix, so that either form of the name
        /// counts as installed.
        /// </summary>
        private const string BaiyingAppPfn2 = "E046963F.EvritraBaiYing_k1h2ywk1493x8!App";
        /// <summary>
        /// Uninstall registry keys; the existence of any one of them counts as the Baiying app
        /// being installed.
        /// </summary>
        private const string BaiyingRegDaas = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{8465B8DC-186B-4A1E-BFE2-AECE1E9BB001}_is1";
        private const string BaiyingRegMobile = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{8465B8DC-186B-4A1E-BFE2-AECE1E9BB002}_is1";
        private const string BaiyingRegPreload = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{8465B8DC-186B-4A1E-BFE2-AECE1E9BB000}_is1";
        private const string BaiyingRegOfficial = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{8465B8DC-186B-4A1E-BFE2-AECE1E9BB5A9}_is1";
        #endregion

        /// <summary>
        /// Lazy with the default thread-safe mode runs the factory once, so GetInstance always
        /// hands back the same agent; the static _IsSupportSR and g_lockObj are shared even by
        /// instances made with the public constructor.
        /// </summary>
        private static Lazy<SuperResolutionAgent> _instance = new Lazy<SuperResolutionAgent>(() => new SuperResolutionAgent());

        public SuperResolutionAgent()
        {
            // Default file system; a test can swap it through the FileSystem property before
            // PlayerList is first read, because msedge.exe detection happens on that first read.
            FileSystem = new FileSystem();
        }

        #region Properties

        /// <summary>
        /// Assigned only by GetCpuPlatform and keeps its default value until that method has run.
        /// </summary>
        public CpuPlatform CpuPlatform { get; private set; }

        /// <summary>
        /// Recomputed by SRModeCaculator only when it equals NotApplicable, and only on the
        /// AlderLake path of DoInvokeIntelApi; within this class it is only written to the log.
        /// </summary>
        public SRMode SRMode { get; private set; } = SRMode.TODO;

        private Version _currentDriverVersion;

        private Version _supportDriverVersion;

        /// <summary>
        /// Current driver version in hardware
        /// </summary>
        public Version CurrentDriverVersion
        {
            get
            {
                if (_currentDriverVersion == null)
                {
                    _currentDriverVersion = new Version(GetDriverVersionFromHardware());
                }

                return _currentDriverVersion;
            }
        }

        /// <summary>
        /// The minimum support driver version for SR
        /// </summary>
        public Version SupportDriverVersion
        {
            get
            {
                if (_supportDriverVersion == null)
                {
                    // Parsed once from DriverTargetVersion and cached for later comparisons.
                    _supportDriverVersion = new Version(DriverTargetVersion);
                }

                return _supportDriverVersion;
            }
        }

        /// <summary>
        /// FileSystem accessor for testing
        /// </summary>
        public IFileSystem FileSystem { get; set; }

        #endregion

        /// <summary>
        /// Get instance
        /// </summary>
        /// <returns></returns>
        public static SuperResolutionAgent GetInstance()
        {
            // Created on the first call; every later call returns the same object.
            return _instance.Value;
        }

        /// <summary>
        /// Get LocalIsSupported
        /// </summary>
        /// <returns></returns>
        public bool GetLocalIsSupported()
        {
            bool isSupported = false;
            // The driver check comes first, so the firmware capability query runs only on machines
            // whose driver is new enough. Only the IceLake and AlderLake platforms make the result
            // true.
            if (CurrentDriverVersion >= SupportDriverVersion)
            {
                GetCpuPlatform();
                if (CpuPlatform == CpuPlatform.IceLake || CpuPlatform == CpuPlatform.AlderLake)
                {
                    isSupported = true;
                }
            }
            return isSupported;
        }

        /// <summary>
        /// Get CpuPlatform
        /// </summary>
        /// <returns></returns>
        public void GetCpuPlatform()
        {
            // The firmware is queried only while the platform is still Unknown. A capability of 1
            // maps to IceLake and 2 maps to AlderLake. Any other value leaves it Unknown, so the
            // next call queries again.
            if (CpuPlatform == CpuPlatform.Unknown)
            {
                int cpuCapability = EcManager.GetCapability();
                if (cpuCapability == 1)
                {
                    CpuPlatform = CpuPlatform.IceLake;
                }
                else if (cpuCapability == 2)
                {
                    CpuPlatform = CpuPlatform.AlderLake;
                }
                LogUtil.Logger.Info($"Cpu platform {CpuPlatform}");
            }
        }

        /// <summary>
        /// Check whether Vantage is installed
        /// </summary>
        /// <returns></returns>
        public bool GetVantageIsInstallation()
        {
            try
            {
                

                // The consumer package is checked before the beta package. Any exception is logged
                // and the method reports not installed.
                if (AppExtention.CheckSingleAppInstalled(ConsumerVantagePfn))
                {
                    LogUtil.Logger.Info("Vantage installed!");
                    return true;
                }

                if (AppExtention.CheckSingleAppInstalled(VantageBetaPfn))
                {
                    LogUtil.Logger.Info("Vantage beta installed!");
                    return true;
                }
                LogUtil.Logger.Info("No supported Vantage app installed!");

                return false;
            }
            catch (System.Exception ex)
            {
                LogUtil.Logger.Error("SR:IsInstallationVantage Exception " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Check whether Baiying app is installed
        /// </summary>
        /// <returns></returns>
        public bool GetBaiyingIsInstallation()
        {
            try
            {
                // The OR short-circuits: the package names are tried first, then the four
                // uninstall keys, and the first hit ends the check.
                if (AppExtention.CheckSingleAppInstalled(BaiyingAppPfn)
                    || AppExtention.CheckSingleAppInstalled(BaiyingAppPfn2)
                    || AppExtention.IsExistedUninstallRegKey(BaiyingRegDaas)
                    || AppExtention.IsExistedUninstallRegKey(BaiyingRegMobile)
                    || AppExtention.IsExistedUninstallRegKey(BaiyingRegPreload)
                    || AppExtention.IsExistedUninstallRegKey(BaiyingRegOfficial)
                    )
                {
                    LogUtil.Logger.Info("Baiying app installed!");
                    return true;
                }
                LogUtil.Logger.Info("No supported Baiying app installed!");

                return false;
            }
            catch (System.Exception ex)
            {
                LogUtil.Logger.Error("SR:IsInstallationBaiying Exception " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Check SR status and invoke intel Api if need
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void CheckSrStatus(bool ignore = false)
        {
            try
            {
                //Get players
                string srMessage = string.Empty;
                bool isNeedEnableSr = false;
                bool isHaveUnSupportPlayer = false;
                var playerCount = 0;
                // Every open player is compared, ignoring case, with every listed player. An open
                // player that is not in the list sets neither flag, but it is still counted and
                // added to the log message.
                if (PlayerManager.CurrentOpenPlayerList != null && PlayerList != null)
                {
                    playerCount = PlayerManager.CurrentOpenPlayerList.Count;
                    foreach (Player player in PlayerManager.CurrentOpenPlayerList)
                    {
                        foreach (Player player2 in PlayerList)
                        {
                            if (player.Name.ToLower() == player2.Name.ToLower())
                            {
                                if (player2.IsSupport)
                                {
                                    isNeedEnableSr = true;
                                }
                                else
                                {
                                    isHaveUnSupportPlayer = true;
                                }

                            }
                        }
                        srMessage += player.Name + ',';
                    }
                }

                // SR is wanted only when a supported player is open and no listed unsupported
                // player is open. With chrome.exe and xmp.exe both open, both flags are true, so
                // the result is false.
                isNeedEnableSr = (isNeedEnableSr && !isHaveUnSupportPlayer);
                LogUtil.Logger.Info($"SR: {playerCount} players opened: {srMessage} SupportPlayerOpen={isNeedEnableSr}");

                // With ignore set and no players open, the method returns before the firmware
                // query and the API call, so the current SR state is left as it is; AutoEnable
                // uses this path.
                if (ignore && playerCount == 0)
                {
                    LogUtil.Logger.Info($"ignore SR api call");
                    return;
                }

                // The firmware status is read again while it is unknown or false. Once it is true
                // it stays cached until OnBiosEcEvent refreshes it.
                if (_firmwareStatus == null || !_firmwareStatus.Value)
                {
                    _firmwareStatus = EcManager.GetStatus();
                }
                if (isNeedEnableSr && !_firmwareStatus.Value)
                {
                    LogUtil.Logger.Warn("enable SR but firmware not ready");
                }

                // SR is requested on only when players allow it and the firmware is ready;
                // InvokeIntelApi can still turn the request off on battery.
                InvokeIntelApi(isNeedEnableSr && _firmwareStatus.Value);
            }
            catch (System.Exception ex)
            {
                LogUtil.Logger.Error("SR:CheckSRStatus error " + ex.Message);
            }
        }

        public string GetSupportedPlayerListString()
        {
            // Joins the names of the supported entries and strips ".exe"; with msedge.exe added
            // this gives "chrome,msedge".
            return string.Join(",", PlayerList.Where(o => o.IsSupport).Select(n => n.Name)).Replace(".exe", string.Empty);
        }

        /// <summary>
        /// On battery the method returns without touching either ref argument, so the caller keeps
        /// its starting values. On AC, PlayerManager filters its open list against PlayerList, and
        /// the count is read after that filtering.
        /// </summary>
        public void FilterCurrentOpenPlayerList(ref int nCurOpenPlayerCount, ref bool bIsMainWndToCheckSrState)
        {
            if (!IsACPowerMode())
            {
                LogUtil.Logger.Info("DC mode. No need to filter player, because SR will not take effect");
                return;
            }
            PlayerManager.FilterCurrentOpenPlayerList(PlayerList, ref bIsMainWndToCheckSrState);
            nCurOpenPlayerCount = PlayerManager.CurrentOpenPlayerList.Count();
        }

        public void EnableSR()
        {
            // Does not call the native API directly; it goes through OnEventHandleSrStatus, so the
            // support check, the toggle and the power source still decide the outcome.
            OnEventHandleSrStatus();
        }

        public void DisableSR()
        {
            // The process monitor is unregistered first, so that player events cannot switch SR
            // back on after the forced off.
            UnRegsterProcessMonitorEvent();
            //Disable
            InvokeIntelApi(false);
        }

        #region Player List

        //for player list
        private List<Player> _playerList;

        private List<Player> PlayerList
        {
            get
            {
                if (_playerList == null)
                {
                    // Built on first access. A listed entry with IsSupport false blocks SR
                    // whenever that player is open, even if a supported player is also open.
                    _playerList = new List<Player>
                    {
                        new Player { Name = "stormplayer.exe", IsSupport = false },
                        new Player { Name = "xmp.exe", IsSupport = false },
                        new Player { Name = "pplive.exe", IsSupport = false },
                        new Player { Name = "xigua.exe", IsSupport = false },
                        new Player { Name = "funshion.exe", IsSupport = false },
                        new Player { Name = "leplayer.exe", IsSupport = false },
                        new Player { Name = "kmplayer.exe", IsSupport = false },
                        new Player { Name = "chrome.exe", IsSupport = true },
                    };

                    // Appends straight to _playerList, so it has to run after the field has been
                    // assigned here.
                    AddChromiumEdgeApp();
                }
                return _playerList;
            }
        }

        #endregion

        #region Feature

        /// <summary>
        /// Get feature state(toogle)
        /// </summary>
        /// <returns></returns>
        public bool GetFeatureState()
        {
            bool value = false;
            // A missing value leaves the result false. The comparison goes through ToString, so
            // both a string "1" and a numeric 1 count as on.
            Dictionary<string, object> list = GetFeatureState(new string[] { "SRState" });
            if (list != null && list.ContainsKey("SRState"))
            {
                value = list["SRState"].ToString() == "1";
            }
            LogUtil.Logger.Info($"Vantage UI toggle: SRState = {value}");

            return value;
        }

        /// <summary>
        /// Get feature state
        /// </summary>
        /// <param name="keys"></param>
        /// <returns></returns>
        public Dictionary<string, object> GetFeatureState(string[] keys)
        {
            LogUtil.Logger.Info("begin to get feature status");
            // A missing subkey or missing values produce an empty or partial dictionary instead of
            // null.
            return GetInfoFromReg(AddinRegPath, keys);
        }

        /// <summary>
        /// Set feature state
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool SetFeatureState(Dictionary<string, object> list)
        {
            LogUtil.Logger.Info("begin to set feature status");
            // Only a single-entry dictionary holding SRState is mirrored to SRVersionPath, and its
            // value must be a string for the cast to work. The whole dictionary is written under
            // AddinRegPath in every case.
            if (list != null && list.Count == 1)
            {
                string keyName = "SRState";
                if (list.ContainsKey(keyName))
                {
                    bool srStatus = ((string)list[keyName] == "1");
                    SetSRVersionStatus(srStatus);
                }
            }
            return SetInfoToReg(AddinRegPath, list);
        }

        /// <summary>
        /// 重置SR
        /// </summary>
        public void Reset()
        {
            LogUtil.Logger.Info($"Begin to Reset SR. Check CPU platform first to disable SR");

            // required to get rt cpuplatform
            GetCpuPlatform();
            // Step 1: RT intelapi
            DisableSR();

            // Step 2: If SR not installed, release key
            if (!GetVantageIsInstallation() && !GetBaiyingIsInstallation())
            {
                LogUtil.Logger.Info("Delete data storted in the registry");
                // Step 3-1: release data in Reg: SRState & SRAutoEnableTrigger
                Dictionary<string, object> list = new Dictionary<string, object>()
                {
                    { "SRState", "0" },
                    { "SRAutoEnableTrigger", "0" }
                };
                // Writes both values as "0" in one call. Because the dictionary holds two entries,
                // SetFeatureState does not touch SRVersionPath, and that key is deleted next
                // anyway.
                SetFeatureState(list);
                // Step 3-2: release reg
                RemoveSRVersionStatus();
                // Step 3-3: remove tag
                TagManager.GetIntance().RemoveTag(TagType.SuperResolution);
            }
        }

        // Autoenabled for Not-Install scenario
        [ExcludeFromCodeCoverage]
        public void AutoEnable()
        {
            LogUtil.Logger.Info($"Begin to Auto-Enable SR");
            bool isSet = false;
            // Both values are read in one pass. The SRState value from this read is used later,
            // even after the registry has been written.
            Dictionary<string, object> list = GetFeatureState(new string[] { "SRAutoEnableTrigger", "SRState" });
            if (list != null && list.ContainsKey("SRAutoEnableTrigger"))
            {
                isSet = (list["SRAutoEnableTrigger"].ToString() == "1");
            }
            LogUtil.Logger.Info($"SRAutoEnableTrigger IsSet = [{isSet}]");

            // Runs at most once per machine, because the trigger is stored as "1" before the
            // support check; an unsupported machine does not retry.
            if (!isSet)
            {
                LogUtil.Logger.Info($"SR autoEnabled ready to set");
                var list2 = new Dictionary<string, object>()
                {
                    { "SRAutoEnableTrigger", "1" }
                };
                SetFeatureState(list2);

                // Set feature status (Option)
                var srState = false;
                if (list.ContainsKey("SRState"))
                {
                    srState = (list["SRState"].ToString() == "1");
                }
                LogUtil.Logger.Info($"Current SRState = [{srState}], IsSupport = [{GetLocalIsSupported()}]");
                // SR is only switched on here when the stored state is off and the hardware is
                // supported. An SRState that is already "1" leaves everything as it is.
                if (!srState && GetLocalIsSupported())
                {
                    LogUtil.Logger.Info($"Check CPU platform & set feature status");
                    GetCpuPlatform();

                    var list3 = new Dictionary<string, object>()
                    {
                        { "SRState", "1" }
                    };
                    SetFeatureState(list3);
                    // The init flag also records a version label derived from the CPU platform.
                    SetSRVersionStatus(true, true);
                    // Enable SR
                    EnableSR();

                    // Check again to verify
                        LogUtil.Logger.Info($"CheckSrStatus #2");
                        // With ignore set, this second check skips the API call when no player is
                        // open.
                        CheckSrStatus(true);

                        // Send event: SR state changed
                        var eventArgs = new DeviceSettingsSystemAddin.Event.BasicStatusChangeEventArgs()
                        {
                            NewValue = "1"
                        };
                        // Announces the new state with NewValue "1" under the
                        // SuperResolution.StatusChangeEvent name.
                        EventHelper.FireCustomEvent(new Evritra.VantageService.Utilities.EventHub.EventArgs.Event()
                        {
                            Name = "SuperResolution.StatusChangeEvent",
                            EventArgs = eventArgs.ToJson()
                        });
                }
            }
        }
        #endregion
        #region SR Handler

        public void OnPlayerStartStopEvent(ProcessMonitorEventArgs eventArgs)
        {
            // On battery the event itself is ignored: the platform is resolved and SR is forced
            // off.
            if (!IsACPowerMode())
            {
                LogUtil.Logger.Info($"DC mode. Disable SR directly, no need to check all player conditions");
                GetCpuPlatform();
                InvokeIntelApi(false);
                return;
            }

            bool bAppStartEvent = false;
            string strSupportPlayer = string.Empty;
            bool bIsSupportPlayerEvent = IsSupportPlayerEvent(eventArgs, ref bAppStartEvent, ref strSupportPlayer);
            if (bIsSupportPlayerEvent)
            {
                // Any event whose path contains "opera" turns SR off, start and stop alike,
                // without the support check.
                if (strSupportPlayer == "opera")
                {
                    GetCpuPlatform();
                    InvokeIntelApi(false);
                }
                else if (IsSupportSR())
                {
                    int nCurOpenPlayerCount = 0;
                    bool bIsMainWndToCheckSrState = false;
                    FilterCurrentOpenPlayerList(ref nCurOpenPlayerCount, ref bIsMainWndToCheckSrState);

                    // A start counts only on AC, with the main-window flag set and at least one
                    // filtered player left. A stop counts only when no filtered player remains, so
                    // stopping one of two open players does nothing.
                    bool bIsValidStart = (IsACPowerMode() && bAppStartEvent && bIsMainWndToCheckSrState && nCurOpenPlayerCount > 0);
                    bool bIsValidStop = (!bAppStartEvent && nCurOpenPlayerCount == 0);

                    LogUtil.Logger.Info($"IsValidStart={bIsValidStart}, IsValidStop={bIsValidStop}. MainWndProcess={bIsMainWndToCheckSrState}, CurOpenPlayerCount={nCurOpenPlayerCount}");
                    if (bIsValidStart || bIsValidStop)
                    {
                        LogUtil.Logger.Info($"App start-stop handle: Begin to check SR status");

                        CheckSrStatus();
                    }
                }
            }
        }

        public void OnPowerChangeEvent(string strPowerStatus)
        {
            LogUtil.Logger.Info($"Power change handle: status = {strPowerStatus ?? "null"}");
            // Power changes re-run the full evaluation; OnEventHandleSrStatus disables SR when the
            // machine is now on battery.
            OnEventHandleSrStatus();
        }

        public void OnBiosEcEvent(string strFirmwareStatus)
        {
            // Refreshes the cached firmware status so that the next CheckSrStatus uses it; the
            // received string is only logged.
            _firmwareStatus = EcManager.GetStatus();
            var bSrFirmwareStatus = _firmwareStatus ?? false;
            var strSrFirmwareStatus = strFirmwareStatus ?? string.Empty;
            LogUtil.Logger.Info($"BIOSEC change handle: RecieveStatus={strSrFirmwareStatus}. LocalStatus={bSrFirmwareStatus}");
            OnEventHandleSrStatus();
        }
        #endregion

        #region Private
        /// <summary>
        /// Records the last state that was applied successfully; both flags are cleared before each
        /// attempt, so a failed call is retried next time.
        /// </summary>
        private bool _alreadyEnabled;
        private bool _alreadyDisabled;
        private bool? _firmwareStatus;
        /// <summary>
        /// Install-and-hardware support, computed once per process under g_lockObj and shared by
        /// all instances.
        /// </summary>
        static bool? _IsSupportSR = null;
        static object g_lockObj = new object();

        /// <summary>
        /// Invoke Intel native API interface to enable/disable SR
        /// </summary>
        /// <param name="enable"></param>
        /// <returns></returns>
        [ExcludeFromCodeCoverage]
        private bool DoInvokeIntelApi(bool enable)
        {
            int errorcode = 0;
            int result = 0;
            int currentStatus = -1;
            // A request that repeats the last successful state makes no call: enable=true with
            // _alreadyEnabled set leaves result at 0, and the method returns true.
            bool enableNeedApply = enable && !_alreadyEnabled;
            bool disableNeedApply = !enable && !_alreadyDisabled;

            LogUtil.Logger.Info($"InvokeIntelApi EnableSR = {enable}, alreadyEnabled = {_alreadyEnabled}, alreadyDisabled = {_alreadyDisabled}");
            if (enableNeedApply || disableNeedApply)
            {
                _alreadyEnabled = false;
                _alreadyDisabled = false;

                // The platform selects the wrapper. Only the AlderLake wrapper reports a current
                // status; for IceLake, currentStatus stays -1.
                if (CpuPlatform == CpuPlatform.AlderLake)
                {
                    if (SRMode == SRMode.NotApplicable)
                    {
                        SRMode = SRModeCaculator.GetSRMode();
                    }
                    LogUtil.Logger.Info($"InvokeIntelApi with {nameof(SRMode)} = {SRMode}");

                    result = OneControlWrapper.SetSuperRStatus(enable ? 1 : 0, ref errorcode, ref currentStatus);
                    ParseCall(enable ? "On" : "Off", result, errorcode, currentStatus);
                }
                else if (CpuPlatform == CpuPlatform.IceLake)
                {
                    result = SuperResolutionWrapper.SetSuperRStatus(enable ? 1 : 0, ref errorcode);
                    ParseCall(enable ? "On" : "Off", result, errorcode, currentStatus);
                }

                // A call is recorded as applied only when both the result and the error code are
                // 0.
                if (result == 0 && errorcode == 0)
                {
                    if (enableNeedApply)
                    {
                        _alreadyEnabled = true;
                    }
                    else if (disableNeedApply)
                    {
                        _alreadyDisabled = true;
                    }
                }
            }

            return (result == 0);
        }

        /// <summary>
        /// Invoke Intel native API interface to enable/disable SR
        /// </summary>
        /// <param name="enable"></param>
        /// <returns></returns>
        [ExcludeFromCodeCoverage]
        private bool InvokeIntelApi(bool enable)
        {
            // Battery power overrides an enable request, so this method never turns SR on while on
            // DC.
            if (enable && !IsACPowerMode())
            {
                LogUtil.Logger.Info("enable SR within DC mode, will rewrite to disable");
                enable = false;
            }

            var strEnableState = enable ? "On" : "Off";

            try
            {
                //Only test on platform supported. Prevent other platform crash due to reading reg error
                if (CpuPlatform == CpuPlatform.AlderLake || CpuPlatform == CpuPlatform.IceLake)
                {
                    DoInvokeIntelApi(enable);
                }
                else
                {
                    LogUtil.Logger.Error("unknown cpu platform, will not invoke api");
                    return false;
                }
            }
            catch (System.Exception ex)
            {
                LogUtil.Logger.Error("SR:InvokeIntelAPI [" + strEnableState + "] error " + ex.Message);
            }

            return false;
        }

        private void ParseCall(string operation, int result, int errorcode, int currentStatus)
        {
            // The error code is checked before the result. A nonzero result with a zero error code
            // is logged as a failure, using the result value.
            if (errorcode == 0)
            {
                if (result == 0)
                {
                    LogUtil.Logger.Info("SR:InvokeIntelAPI [" + operation + "] Success " + (CpuPlatform == CpuPlatform.AlderLake? ", current: "+ currentStatus.ToString() + " (2/on, 1/off) " : string.Empty));

                }
                else
                {
                    LogUtil.Logger.Warn($"SR:InvokeIntelAPI [{operation}] return errorcode：{result} represents failure");

                }
            }
            else
            {
                LogUtil.Logger.Warn($"SR:InvokeIntelAPI [{operation}] return errorcode：{errorcode} result {result} represents failure");
            }
        }

        /// <summary>
        /// Get driver version in hardware
        /// </summary>
        /// <returns></returns>
        private string GetDriverVersionFromHardware()
        {
            // This default is returned when no controller matches or when WMI throws a
            // ManagementException; other exceptions leave the method.
            string driverVersionString = "0.0.0.0";
            try
            {
                using (ManagementObjectSearcher videocontrollers = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_VideoController"))
                {
                    foreach (ManagementObject objDisp in videocontrollers.Get())
                    {
                        // Takes the first controller whose PNPDeviceID contains VEN_8086, ignoring
                        // case, and stops looking after it.
                        if (objDisp["PNPDeviceID"].ToString().ToUpper().Contains("VEN_8086"))
                        {
                            driverVersionString = objDisp["DriverVersion"].ToString();
                            break;
                        }
                    }
                }
            }
            catch (ManagementException ex)
            {
                LogUtil.Logger.Error("SR:GetDriverVersionFromHardware error " + ex.Message);
            }

            LogUtil.Logger.Info("SR:GetDriverVersionFromHardware Driver Version is " + driverVersionString);
            return driverVersionString;
        }

        [ExcludeFromCodeCoverage]
        private string GetChromiumEdgeVersion()
        {
            string msedgeexe = @"Microsoft\Edge\Application\msedge.exe";
            string file32 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), msedgeexe);
            string file64 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), msedgeexe);

            // The x86 Program Files path is tried first, then Program Files. A null result means
            // msedge.exe is not added to the player list.
            string actualFile = FileSystem.Exists(file32) ? file32 : FileSystem.Exists(file64) ? file64 : null;
            if (actualFile == null)
            {
                LogUtil.Logger.Info($"SR: GetChromiumEdgeVersion --> no file exist");
                return null;
            }

            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(actualFile);

            string version = fileVersionInfo.FileVersion; // e.g."80.0.344.53";
            return version;
        }

        [ExcludeFromCodeCoverage]
        private void AddChromiumEdgeApp()
        {
            try
            {
                string edgeVersion = GetChromiumEdgeVersion();
                if (edgeVersion == null)
                {
                    LogUtil.Logger.Info($"SR: AddChromiumEdgeApp, edge(chrome) not installed");
                    return;
                }
                Version version = new Version(edgeVersion);
                Version minimumVersion = new Version("80.0.361.69");

                if (version >= minimumVersion)
                {
                    Player player = new Player { Name = "msedge.exe", IsSupport = true };
                    // Writes to the field directly because the PlayerList getter is still building
                    // the list when this runs.
                    _playerList.Add(player);
                }
                else
                {
                    LogUtil.Logger.Info($"SR: edge version is too old");
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("SR: failed to AddChromiumEdgeApp " + ex.Message);
            }
        }

        private void ModifyTag(bool value)
        {
            TagManager tagManager = TagManager.GetIntance();
            // True creates the SuperResolution tag and false removes it, so the tag mirrors the
            // given value.
            if (value)
            {
                tagManager.CreateTag(TagType.SuperResolution);
            }
            else
            {
                tagManager.RemoveTag(TagType.SuperResolution);
            }

            LogUtil.Logger.Info($"update tag for {TagType.SuperResolution} with value {value}");
        }

        private bool IsSupportSR()
        {
            lock (g_lockObj)
            {
                // Support from installed apps and hardware is computed once and never reset in
                // this class, so an app installed later is not picked up by this process.
                if (_IsSupportSR == null)
                {
                    _IsSupportSR = (GetVantageIsInstallation() || GetBaiyingIsInstallation())
                        && GetLocalIsSupported();
                    LogUtil.Logger.Info($"SuperResolution IsSupport = [{_IsSupportSR.Value}]");
                }

                // The toggle is read from the registry on every call, so switching it off takes
                // effect at once even though support is cached.
                if (GetFeatureState())
                {
                    return _IsSupportSR.GetValueOrDefault();
                }
                else
                {
                    return false;
                }
            }
        }

        private void OnEventHandleSrStatus()
        {
            // When SR is unsupported or the toggle is off, nothing runs at all; SR is not disabled
            // on this path.
            if (IsSupportSR())
            {
                //Filter current open processes
                var nCurOpenPlayerCount = 0;
                var bIsMainWndToCheckSrState = false;
                // The open list is filtered before CheckSrStatus so that the check sees only the
                // filtered players.
                FilterCurrentOpenPlayerList(ref nCurOpenPlayerCount, ref bIsMainWndToCheckSrState);

                //Check & Register
                if (IsACPowerMode())
                {
                    LogUtil.Logger.Info($"AC mode: Begin to check SR status");

                    CheckSrStatus();
                    RegsterProcessMonitorEvent();
                }
                //Disable directly
                else
                {
                    LogUtil.Logger.Info($"DC mode: Begin to disable SR");

                    DisableSR();
                }
            }
        }

        private bool IsSupportPlayerEvent(ProcessMonitorEventArgs eventArgs, ref bool bAppStartEvent, ref string strPlayer)
        {
            // When eventArgs is null, the start flag keeps the caller's value and the player name
            // stays empty.
            strPlayer = string.Empty;
            if (eventArgs == null)
            {
                LogUtil.Logger.Error($"App start-stop error: {nameof(eventArgs)} = null");
                return false;
            }

            bAppStartEvent = (eventArgs.Trigger == ProcMonitorTrigger.Start);
            var nProcessPid = eventArgs.Pid ?? 0;
            var strProcessFullPath = (eventArgs.ProcessFullPath ?? "").ToLower();
            // The lowercased path is matched by substring, trying opera, then msedge, then chrome;
            // a path such as "c:\opera\chrome.exe" yields "opera".
            if (strProcessFullPath.Contains("opera"))
            {
                strPlayer = "opera";
            }
            else if (strProcessFullPath.Contains("msedge"))
            {
                strPlayer = "msedge";
            }
            else if (strProcessFullPath.Contains("chrome"))
            {
                strPlayer = "chrome";
            }

            LogUtil.Logger.Info($"App start-stop handle: SupportPlayer={strPlayer}, PID={nProcessPid}, start={bAppStartEvent}, Path={strProcessFullPath}");
            return (strPlayer != string.Empty);
        }

        private bool IsACPowerMode()
        {
            // Only Online counts as AC power; Offline and Unknown both count as battery.
            PowerLineStatus powerLineStatus = System.Windows.Forms.SystemInformation.PowerStatus.PowerLineStatus;
            return (powerLineStatus == PowerLineStatus.Online);
        }

        private void RegsterProcessMonitorEvent()
        {
            if (IsACPowerMode())
            {
                // On the first registration, the older subscription whose pattern includes opera
                // is unregistered. After a 500 ms pause, the flag is stored, so every later
                // registration uses the narrower pattern.
                bool bIsRemovedOpera = GetOperaRemovedFlag();
                if (!bIsRemovedOpera)
                {
                    EventHelper.UnRegisterEvent(GetPlayersProcessMonitorArgs(bIsRemovedOpera));
                    System.Threading.Thread.Sleep(500);
                    bIsRemovedOpera = true;
                    SetOperaRemovedFlag(bIsRemovedOpera);
                }
                // On battery the method skips registration entirely, so no player events arrive
                // until the next AC evaluation.
                int nRegisterResult = EventHelper.RegisterEvent(GetPlayersProcessMonitorArgs(bIsRemovedOpera));
                LogUtil.Logger.Info($"AC mode. Register players process monitor event, result = {nRegisterResult}");
            }
        }

        private void UnRegsterProcessMonitorEvent()
        {
            // The stored flag rebuilds the same pattern that was registered, so the unregister
            // request matches the existing subscription.
            bool bIsRemovedOpera = GetOperaRemovedFlag();
            int nUnRegisterResult = EventHelper.UnRegisterEvent(GetPlayersProcessMonitorArgs(bIsRemovedOpera));
            LogUtil.Logger.Info($"UnRegister players process monitor event, result = {nUnRegisterResult}");
        }

        private ProcessMonitorSubArgs GetPlayersProcessMonitorArgs(bool bIsRemovedOpera)
        {
            // The pattern is a regular expression over executable names: with the flag set it
            // matches chrome.exe and msedge.exe, and without it opera.exe as well.
            string strPlayersProcessPattern = bIsRemovedOpera ? "(chrome|msedge)\\.exe" : "(chrome|msedge|opera)\\.exe";
            ProcessMonitorSubArgs eventArgs = new ProcessMonitorSubArgs
            {
                Apps = new ProcessMonitorSubscription[]
                {
                    new ProcessMonitorSubscription()
                    {
                        FriendlyName = "SRPlayerAppTrigger",
                        PathPattern = strPlayersProcessPattern,
                        Triggers = new[]
                        {
                            ProcMonitorTrigger.Start,
                            ProcMonitorTrigger.End
                        }
                    }
                }
            };

            return eventArgs;
        }

        private bool GetOperaRemovedFlag()
        {
            bool bIsRemoved = false;
            string[] keys = new[] { "OperaIsAlreadyRemoved" };
            Dictionary<string, object> list = GetInfoFromReg(AddinRegPath, keys);
            if (list != null && list.ContainsKey("OperaIsAlreadyRemoved"))
            {
                bIsRemoved = (list["OperaIsAlreadyRemoved"].ToString() == "1");
            }

            LogUtil.Logger.Info($"OperaRemovedFlag = {bIsRemoved}");
            return bIsRemoved;
        }

        private void SetOperaRemovedFlag(bool bIsRemoved)
        {
            var list = new Dictionary<string, object>()
            {
                { "OperaIsAlreadyRemoved", bIsRemoved ? "1" : "0" }
            };
            SetInfoToReg(AddinRegPath, list);
        }

        private void SetSRVersionStatus(bool bEnable, bool bInit = false)
        {
            var list = new Dictionary<string, object>()
            {
                { "SuperResolutionStatus", bEnable ? "1" : "0" }
            };
            // A version label is written only during initialization: IceLake gives "SR2.0",
            // AlderLake gives "SR3.0", and any other platform gives "UnKnown".
            if (bInit)
            {
                GetCpuPlatform();
                var strVersion = "UnKnown";
                if (CpuPlatform == CpuPlatform.IceLake)
                {
                    strVersion = "SR2.0";
                }
                else if (CpuPlatform == CpuPlatform.AlderLake)
                {
                    strVersion = "SR3.0";
                }
                LogUtil.Logger.Info($"SetSRVersionStatus: Version={strVersion}, CpuPlatform={CpuPlatform}");

                list.Add("SuperResolutionVersion", strVersion);
            }

            SetInfoToReg(SRVersionPath, list);
        }

        private void RemoveSRVersionStatus()
        {
            try
            {
                using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    // Passing false means a missing key raises no error; any other failure is
                    // logged and swallowed.
                    hklm.DeleteSubKeyTree(SRVersionPath, false);
                    hklm.Close();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("remove reg exception: " + ex.Message);
            }
        }

        private Dictionary<string, object> GetInfoFromReg(string regSubKey, string[] keys)
        {
            var list = new Dictionary<string, object>();

            // Null keys give an empty dictionary, as do a missing subkey or a registry error.
            if (keys == null)
            {
                return list;
            }

            try
            {
                using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    using (RegistryKey subKey = hklm.OpenSubKey(regSubKey))
                    {
                        if (subKey != null)
                        {
                            foreach (string key in keys)
                            {
                                object value = subKey.GetValue(key, null);
                                if (value != null)
                                {
                                    // A key named twice in the request reads the same value twice,
                                    // so the entry is simply overwritten.
                                    if (list.ContainsKey(key))
                                    {
                                        list[key] = value;
                                    }
                                    else
                                    {
                                        list.Add(key, value);
                                    }
                                }
                            }
                            subKey.Close();
                        }
                    }

                    hklm.Close();
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"GetInfoFromReg Exception: path={regSubKey}, msg={ex.Message}");
            }

            return list;
        }

        private bool SetInfoToReg(string regSubKey, Dictionary<string, object> list)
        {
            if (list == null)
            {
                return false;
            }

            try
            {
                using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                {
                    // CreateSubKey opens the key or creates it. Each value keeps its object type,
                    // so a string is stored as a string value.
                    using (RegistryKey subKey = hklm.CreateSubKey(regSubKey))
                    {
                        if (subKey != null)
                        {
                            foreach (var l in list)
                            {
                                subKey.SetValue(l.Key, l.Value);
                                LogUtil.Logger.Info($"Set reg info: key = [{l.Key}], value = [{l.Value}]");
                            }
                            subKey.Close();
                        }
                    }

                    hklm.Close();
                }

                // True is returned only after every pair has been written. After an error, the
                // pairs written before it stay, and the method returns false once the pairs are
                // logged.
                return true;
            }
            catch (Exception ex)
            {
                var strInfo = string.Join(", ", list.Select(o => o.Key + ":" + o.Value?.ToString()).ToArray());
                LogUtil.Logger.Error($"SetInfoToReg {strInfo} with error " + ex.Message);
            }

            LogUtil.Logger.Info("failed to set reg info!!!");
            return false;
        }
        #endregion  
    }
}
