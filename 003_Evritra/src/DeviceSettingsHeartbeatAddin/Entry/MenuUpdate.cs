/*
 * Finds out which device-settings features the machine supports and writes a 1 or 0 flag per menu
 * page to the current user's registry. It asks a local RPC service and a few local sources, and
 * collects the supported feature names per menu page. CheckMenuStatus drives each run: it resets
 * the shared static menuList and cancel label, reads device facts, then runs three batches one
 * after another, each made of parallel tasks whose probe methods append feature names to menuList.
 * Each probe first returns early if its page already holds a name, so for any page the earlier
 * batches win over the later ones. A response error code from 1700 through 2000 on any RPC request
 * sets the shared cancel label, which stops later batches and skips all registry writes for that
 * run. When the label stays 0, UpdateTag writes the page flags and UpdateMenuUpdateTime records
 * the run time in seconds.
 */
using HeartbeatMetrics.Model.ThinkKBDManager;
using Evritra.Modern.Contracts.Battery.Common;
using Evritra.Modern.Contracts.BatteryManagement;
using Evritra.Modern.Contracts.Keyboard;
using Evritra.Modern.Contracts.PowerProfile;
using Evritra.Modern.Contracts.SmartSense;
using Evritra.Modern.Contracts.SystemManagement.BatteryManagement;
using Evritra.Multimedia.PayloadTypes;
using Evritra.Multimedia.PayloadTypes.Dolby;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.DeviceInformation;
using Evritra.VantageService.Utilities.DeviceInformation.Smbios.Model;
using Evritra.VantageService.Utilities.LogUtil;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Windows.Data.Json;
using Windows.Devices.Enumeration;
using Windows.Devices.Power;

namespace DeviceSettingsHeartbeatAddin.Entry
{
    /// <summary>
    /// All state lives in static fields shared by every caller, so a second CheckMenuStatus started
    /// before the first ends would clear and refill the same menuList and reset the same cancel
    /// label.
    /// </summary>
    public class MenuUpdate
    {
        #region Methods 

        /// <summary>
        /// One client for every contract request in this class, used from the parallel tasks as
        /// well. Each probe sends a Request serialized with ToJson through MakeRequest and gets a
        /// JSON string, or null, from which Response.FromJson reads an ErrorCode and a Payload.
        /// </summary>
        private static GarneVel.RpcClient _rpcClient = new GarneVel.RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");

        /// <summary>
        /// Replaced on each CheckMenuStatus run with a new source that has a 300-second timeout,
        /// and disposed by that method's using block once the three batches finish; the field still
        /// points at the disposed source afterwards.
        /// </summary>
        private static CancellationTokenSource _CancelMenuUpdateTokenSrc = null;

        /// <summary>
        /// InitMenuList puts this name into the Display page. No probe adds to or removes from
        /// Display, so this entry alone makes UpdateTag write "1" for DisplayCamera on every
        /// completed run.
        /// </summary>
        private static string _displayMenuDefaultFeature = "BrightnessSettings";

        /// <summary>
        /// Rebuilds menuList with the eight pages that menuPageMap names, each starting empty
        /// except Display. Clear must come first because Dictionary.Add throws on a duplicate key,
        /// so a second run would fail here without it. Every probe indexes menuList[page] directly,
        /// and the HasValue guards sit outside the probes' try blocks. This method must therefore
        /// run before any probe, or a KeyNotFoundException reaches the caller through Task.WaitAll
        /// as an AggregateException.
        /// </summary>
        internal static void InitMenuList()
        {
            menuList.Clear();
            menuList.Add(MenuPage.Power, new List<string>());
            menuList.Add(MenuPage.Audio, new List<string>());
            menuList.Add(MenuPage.Display, new List<string> { _displayMenuDefaultFeature });
            menuList.Add(MenuPage.Input, new List<string>());
            menuList.Add(MenuPage.Gesture, new List<string>());
            menuList.Add(MenuPage.Widget, new List<string>());
            menuList.Add(MenuPage.PrivacyProtection, new List<string>());
            menuList.Add(MenuPage.AdvancedSettings, new List<string>());
        }

        /// <summary>
        /// Runs one full detection pass and blocks the calling thread until it ends. InitMenuList
        /// and the label reset must come before the probes. GetDeviceInfoAndFilter must come before
        /// the batches because isThink gates two probes. Each batch must finish before the next
        /// starts, so that its additions are seen by the later probes' empty-page checks.
        /// Exceptions from GetDeviceInfoAndFilter, the HasValue guards or UpdateMenuUpdateTime are
        /// not caught here and reach the caller.
        /// </summary>
        internal static void CheckMenuStatus()
        {
            InitMenuList();
            // Resets the label to 0 atomically. Without this, a 1 left by an earlier run that hit
            // an unavailable service would skip every batch and the registry write of this run.
            Interlocked.Exchange(ref _cancelMenuUpdateTaskLabel, 0);

            // A fresh source per run, whose 300-second timeout is counted from this line.
            _CancelMenuUpdateTokenSrc = new CancellationTokenSource(TimeSpan.FromSeconds(300));

            using (_CancelMenuUpdateTokenSrc)
            {
                // Sets isThink, isSMode and isARM. If this request returns an error code from 1700
                // through 2000, it sets the label and the checks below skip all three batches.
                GetDeviceInfoAndFilter();
                // The label is checked between batches, not inside them. Once any probe sets it,
                // the tasks already started in the current batch still run to the end, because
                // Task.WaitAll waits for all of them, but no later batch starts.
                if (_cancelMenuUpdateTaskLabel == 0)
                {
                    // First batch: the noise cancelling and earphone probes for Audio, the
                    // BIOS-based probes for AdvancedSettings, and the battery gauge, battery and
                    // standby probes for Widget and Power. Because these run first, anything they
                    // add makes the later Audio, Power, Widget and AdvancedSettings probes skip.
                    Task.WaitAll(
                        Task.Factory.StartNew(() => MenuUpdateSmartNoiseCancelledAddinTask()),
                        Task.Factory.StartNew(() => MenuUpdateSelveZoTask()),
                        Task.Factory.StartNew(() => MenuUpdateNotAddinTask())
                        );
                }
                if (_cancelMenuUpdateTaskLabel == 0)
                {
                    // Second batch: the notebook power and keyboard probes, the touchpad, gesture
                    // and privacy probes, and the audio profile and microphone probes. Two of
                    // these tasks probe the Input page at the same time, so both can find it empty
                    // before either one adds a name.
                    Task.WaitAll(
                        Task.Factory.StartNew(() => MenuUpdateIdeaNotebookAddinTask()),
                        Task.Factory.StartNew(() => MenuUpdateSmartInteractAddinTask()),
                        Task.Factory.StartNew(() => MenuUpdateMultimediaAddinTask())
                        );
                }
                if (_cancelMenuUpdateTaskLabel == 0)
                {
                    // Third batch: the keyboard manager, flip-to-boot with Fn/Ctrl swap, battery
                    // widget, ThinkKBD and smart performance probes. Each of them adds only to
                    // pages that are still empty after the first two batches.
                    Task.WaitAll(
                        Task.Factory.StartNew(() => MenuUpdateIdeaKBDManagerAddinTask()),
                        Task.Factory.StartNew(() => MenuUpdateDeviceSettingsSystemAddinTask()),
                        Task.Factory.StartNew(() => MenuUpdateBatteryWidgetAddinTask()),
                        Task.Factory.StartNew(() => MenuUpdateThinkKBDAddinTask()),
                        Task.Factory.StartNew(() => MenuUpdateSmartPerformanceAddinTask())
                        );
                }
            }
            // Registry output is all or nothing per run. When the label is 1, neither the page
            // flags nor the update time are written, so the values from the last completed run
            // stay in the registry.
            if (_cancelMenuUpdateTaskLabel == 0)
            { 
                LogUtil.Logger.Info("Start UpdateTag");
                UpdateTag();
                LogUtil.Logger.Info("Start Finish");
                // UpdateTag catches its own exceptions, so this line runs even when the flag write
                // failed. This call has no try block of its own, so its failures go to the caller.
                UpdateMenuUpdateTime();
            }
            else 
            {
                LogUtil.Logger.Info("Skip UpdateTag due to Vantage Service RPC is not available!");
            }
        }

        #endregion 
        /// <summary>
        /// Set from the bios brand by GetDeviceInfoAndFilter and read by
        /// PowerMenuUpdateSmartEnginePerformance and AudioMenuUpdateSmartEngineNoiseCancelling;
        /// both add nothing when it is true. These device flags are not reset at the start of a
        /// run, so a null response or payload keeps the values from the previous run, or false on
        /// the first one.
        /// </summary>
        static bool isThink = false;
        static bool isSMode = false;
        static bool isARM = false;

        /// <summary>
        /// Shared cancel flag: 0 while the RPC service answers, and 1 once any request returns an
        /// error code from 1700 through 2000. Parallel tasks write it through Interlocked, and
        /// CheckMenuStatus reads it between batches and before the registry write.
        /// </summary>
        static int _cancelMenuUpdateTaskLabel = 0;
        /// <summary>
        /// Classifies an error code by range alone, inclusive at both ends: 1700 and 2000 give
        /// true, 1699 and 2001 give false. Callers test this before reading Payload, so a response
        /// in this range is never searched for features.
        /// </summary>
        private static bool IsServiceRPCNotAavailable(int errorcode)
        {
            return (errorcode >= 1700 && errorcode <= 2000) ? true : false;
        }

        /// <summary>
        /// Logs the calling method's name, which CallerMemberName supplies when the caller passes
        /// none, and changes the label from 0 to 1. CompareExchange changes it only once per run;
        /// later calls find 1, leave it as it is and only log.
        /// </summary>
        private static void UpdateMenuCancelLabel(int errorcode, [CallerMemberName] string functionName = "")
        {
            LogUtil.Logger.Info(string.Format("UpdateMenuCancelLabel -> Function Name: {0}, errorcode: {1}", functionName, errorcode));

            //change label
            Interlocked.CompareExchange(ref _cancelMenuUpdateTaskLabel, 1, 0);
        }

        #region filter
        /// <summary>
        /// Asks the service for device information and sets the device flags from the bios, os and
        /// cpu objects. There is no try block here. Malformed JSON, or a missing or wrongly typed
        /// field, makes JsonObject throw out of CheckMenuStatus inside its using block, before any
        /// batch runs.
        /// </summary>
        private static void GetDeviceInfoAndFilter()
        {
            Request request = new Request()
            {
                Contract = "VantageService.DeviceInfo",
                Command = "Get-DeviceInfo",
                Payload = ""
            };
            // Unlike the probes, this request is outside any try block, so an exception from
            // MakeRequest also reaches CheckMenuStatus's caller.
            string responseStr =  _rpcClient.MakeRequest(request.ToJson(), null, null);
            LogUtil.Logger.Info("Response for [" + request.Contract + "]: [" + request.Command + "]"
                     + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                     + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
            if (responseStr != null)
            {
                // Response.FromJson is called twice on the same string, once for ErrorCode and
                // once for Payload; every probe below follows the same pattern.
                int errorcode = Response.FromJson(responseStr).ErrorCode;
                //check service RPC is available or not
                if (IsServiceRPCNotAavailable(errorcode))
                {
                    UpdateMenuCancelLabel(errorcode);
                }
                else
                {
                    string payload = Response.FromJson(responseStr).Payload;
                    if (payload != null)
                    {
                        var jo = JsonObject.Parse(payload);
                        var bios = jo.GetNamedObject("bios");
                        // GetNamedObject and GetNamedString throw when a key is missing or holds
                        // another type. The flags are set in order, so a missing os object leaves
                        // isThink updated but isSMode and isARM unchanged from before.
                        var brand = bios.GetNamedString("brand");
                        // Case-insensitive match of the whole string: "Think" or "THINK" set true,
                        // while "ThinkPad" or a brand with extra spaces sets false.
                        isThink = string.Compare(brand, "think", true) == 0;

                        var os = jo.GetNamedObject("os");
                        isSMode = os.GetNamedBoolean("isSmode");

                        var cpu = jo.GetNamedObject("cpu");
                        var cpuType = cpu.GetNamedString("type").ToUpper();
                        // Matches "arm64" in any case; "x64" or plain "ARM" give false.
                        isARM = string.Compare(cpuType, "ARM64", true) == 0;

                        LogUtil.Logger.Info($"SMode: {isSMode}, ARMSystem: {isARM}");
                    }
                }
            }
        }
        #endregion


        #region Compare string
        /// <summary>
        /// Case-insensitive equality under the invariant culture. Static string.Equals accepts null
        /// on either side and returns true only when both are null. It is used where capability
        /// values are compared with bool.TrueString, so "true", "TRUE" and "True" all match.
        /// </summary>
        private static bool EqualCultureIgnoreCase(string a, string b)
        {
            return string.Equals(a, b, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Ordinal, case-insensitive equality that ignores culture rules. The microphone probe uses
        /// it for both the setting key and its value.
        /// </summary>
        private static bool EqualOrdinalIgnoreCase(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region ThinkKBDManager
        /// <summary>
        /// True when any capability has exactly the given key, compared case-sensitively with ==,
        /// and a value equal to "True" in any case. Example: {key FnLock, value "true"} matches
        /// FnLock, but value "1" or key "fnlock" does not. A null list would throw, which the
        /// caller avoids by checking List.Items first.
        /// </summary>
        private static bool ThinkKBDManager_ExistItem(List<HeartbeatMetrics.Model.ThinkKBDManager.Capability> capabilityList, string itemName)
        {
            return capabilityList.Any(o => o.key == itemName && EqualCultureIgnoreCase(o.value, bool.TrueString));
        }
        #endregion

        #region  UpdateTag
        /// <summary>
        /// Writes one string value per page under the current user's hive, named through
        /// menuPageMap. CreateSubKey opens the key or creates it if missing, so the first run also
        /// creates the path. Any exception, such as denied access, is logged and swallowed, so
        /// CheckMenuStatus goes on to record the update time.
        /// </summary>
        private static void UpdateTag()
        {
            string _contractPath = "Software\\\\Evritra\\\\VantageService\\\\Routes\\\\Capability\\\\rainbow";
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(_contractPath))
                {
                    if (rk != null)
                    {
                        foreach (var item in menuList)
                        {
                            // A page is marked "1" when at least one name was added, however many
                            // there are. Power holding [BatteryInformation] and Power holding
                            // [SmartStandby, AlwaysOnUSB] both give "1". The names themselves only
                            // go to the log.
                            if (item.Value.Count > 0)
                            {
                                // menuPageMap builds a new dictionary on every access, so this
                                // loop creates two per page. A page missing from the map throws
                                // KeyNotFoundException into the catch below, and the pages not yet
                                // written are left as they were.
                                rk.SetValue(menuPageMap[item.Key], "1");
                                LogUtil.Logger.Info(menuPageMap[item.Key] + ": " + string.Join(",", item.Value.ToArray()));
                            }
                            else
                            {
                                rk.SetValue(menuPageMap[item.Key], "0");
                            }
                        }
                        rk.Close();
                    }
                    else
                    {
                        LogUtil.Logger.Info("RegistryKey is null");
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("InnerException: " + e.Message);
            }

        }

        /// <summary>
        /// Stores the run time as whole seconds since the 1970 epoch, in a QWord value under
        /// Helper.REGKEY_HEARTBEAT_ADDIN. Unlike UpdateTag, this method has no try block, so a
        /// registry failure goes up to CheckMenuStatus and its caller.
        /// </summary>
        private static void UpdateMenuUpdateTime()
        {
            Evritra.VantageService.Utilities.LogUtil.Logger.Info("Start UpdateMenuUpdateTime!");
            string _contractPath = Helper.REGKEY_HEARTBEAT_ADDIN;
            {
                using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(_contractPath))
                {
                    if (rk != null)
                    {
                        // Computed from DateTime.Now, the local clock reading, not from UTC.
                        // Integer division by TicksPerSecond (10,000,000) drops any fraction, so a
                        // difference of 25,000,000 ticks stores 2.
                        long secondsfrom1970 = (DateTime.Now - new DateTime(1970, 1, 1)).Ticks / TimeSpan.TicksPerSecond;                
                        rk.SetValue(Helper.REGVAL_LAST_MENU_UPDATE_TIME, secondsfrom1970, RegistryValueKind.QWord);
                        rk.Close();
                    }
                    else
                    {
                        LogUtil.Logger.Info("REGVAL_LAST_MENU_UPDATE_TIME RegistryKey is null");
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Maps each page to the registry value name UpdateTag writes. Three names differ from
        /// their enum members: Display becomes DisplayCamera, Input becomes InputAccessories and
        /// AdvancedSettings becomes AdvancedDeviceSettings. Its keys must match the pages
        /// InitMenuList adds, or UpdateTag throws on the missing one.
        /// </summary>
        public static Dictionary<MenuPage, string> menuPageMap
        {
            get
            {
                // A new dictionary on each get, so a caller that changes the returned instance
                // does not change what the next caller sees.
                var map = new Dictionary<MenuPage, string>
                               {
                                   { MenuPage.Power, "Power"},
                                   { MenuPage.Audio, "Audio"},
                                   { MenuPage.Display, "DisplayCamera"},
                                   { MenuPage.Input, "InputAccessories"},
                                   { MenuPage.Gesture, "Gestures"},
                                   { MenuPage.Widget, "Widgets"},
                                   { MenuPage.PrivacyProtection, "PrivacyProtection"},
                                   { MenuPage.AdvancedSettings, "AdvancedDeviceSettings"}
                               };
                return map;
            }
        }

        /// <summary>
        /// Feature names found per page in the current run, in the order the probes added them. A
        /// list may hold the same name twice; only each list's count reaches the registry. Tasks of
        /// one batch read and append to these lists from different threads.
        /// </summary>
        private static Dictionary<MenuPage, List<string>> menuList = new Dictionary<MenuPage, List<string>>();

        #region AddinTask
        /// <summary>
        /// Inside one task the probes run one after another, so an earlier probe's addition makes
        /// later probes for the same page skip. Here the battery probe's finally block can fill
        /// Power, after which PowerMenuUpdateThinkPowerPerformance returns without probing.
        /// </summary>
        private static void MenuUpdateNotAddinTask()
        {
            WidgetMenuUpdatEvritraBatteryGauge();
            PowerMenuUpdateThinkBatteryInformation();
            PowerMenuUpdateThinkPowerPerformance();
        }

        /// <summary>
        /// Probes Power first and then Input. The first Power probe that adds a name ends Power
        /// probing in this task: if BatteryInformation is found, conservation mode, USB, cooling
        /// and night charge are never requested.
        /// </summary>
        private static void MenuUpdateIdeaNotebookAddinTask()
        {
            PowerMenuUpdateIdeaBatteryInformation();
            PowerMenuUpdateIdeaConservationModeNExpressCharge();
            PowerMenuUpdateAlwaysOnUSB();
            PowerMenuUpdateIdeaIntelligentCooling();
            PowerMenuUpdateIdeaBatteryNightCharge();
            InputMenuUpdateKeyboardBacklight();
            InputMenuUpdateIdeaKeyboardTopRow();
        }

        /// <summary>
        /// Three probes on three different pages, so none of them makes another skip within this
        /// task. The touchpad probe still runs alongside the keyboard probes of the parallel
        /// notebook task, which also target Input.
        /// </summary>
        private static void MenuUpdateSmartInteractAddinTask()
        {
            InputMenuUpdatePrecisionTouchPad();
            GestureMenuUpdateIdeaSmartGesture();
            PrivacyProtectionMenuUpdatePrivacyProtection();
        }

        /// <summary>
        /// The audio profile probe runs before the microphone probe, so a result from it makes the
        /// microphone probe skip. Both skip if the first batch already put a noise cancelling or
        /// earphone entry into Audio.
        /// </summary>
        private static void MenuUpdateMultimediaAddinTask()
        {
            AudioMenuUpdateDolbySettings();
            AudioMenuUpdateMicrophoneSettings();
        }

        /// <summary>
        /// Runs in the third batch, so both probes skip if the second batch added any Input name.
        /// </summary>
        private static void MenuUpdateIdeaKBDManagerAddinTask()
        {
            InputMenuUpdateIdeaUserDefinedKey();
            InputMenuUpdateIdeaOsdIntegration();
        }

        /// <summary>
        /// Flip-to-boot for Power and Fn/Ctrl swap for Input; each one probes only if its page is
        /// still empty after the first two batches.
        /// </summary>
        private static void MenuUpdateDeviceSettingsSystemAddinTask()
        {
            PowerMenuUpdateFlipToBoot();
            InputMenuUpdateIdeaFnCtrlSwap();
        }

        private static void MenuUpdateBatteryWidgetAddinTask()
        {
            WidgetMenuUpdatEvritraBatteryWidget();
        }

        private static void MenuUpdateThinkKBDAddinTask()
        {
            InputMenuUpdateThinkKBDManagerFunction();
        }

        /// <summary>
        /// Besides the empty-page check, this probe also returns early when isThink is true.
        /// </summary>
        private static void MenuUpdateSmartPerformanceAddinTask()
        {
            PowerMenuUpdateSmartEnginePerformance();
        }

        /// <summary>
        /// First-batch Audio probes. Noise cancelling runs first, so a NoiseCancelling entry makes
        /// the earphone probe skip.
        /// </summary>
        private static void MenuUpdateSmartNoiseCancelledAddinTask()
        {
            AudioMenuUpdateSmartEngineNoiseCancelling();
            AudioMenuUpdateSmartEngineEarphoneTWS();
        }

        /// <summary>
        /// AdvancedSettings probes in the order BIOS functions, GPU mode, IO control. Any entry
        /// from the BIOS functions makes the other two skip, and a GpuMode entry makes IO control
        /// skip.
        /// </summary>
        private static void MenuUpdateSelveZoTask()
        {
            AdvancedDeviceSettingsMenuUpdateProductivity_GetBIOSAssisFeature();
            AdvancedDeviceSettingsMenuUpdateProductivity_GetGPUMode();
            AdvancedDeviceSettingsMenuUpdateProductivity_GetIOControlStatus();
        }
        #endregion

        #region Power
        /// <summary>
        /// Guard shared by all Power probes: a non-empty list means some probe has already claimed
        /// the page. It indexes the dictionary directly and is called before each probe's try
        /// block.
        /// </summary>
        private static bool IsPowerMenuHasValue()
        {
            return menuList[MenuPage.Power].Count > 0;
        }

        /// <summary>
        /// Adds BatteryInformation when the battery information contract returns a non-empty
        /// BatteryInformationList.
        /// </summary>
        private static void PowerMenuUpdateIdeaBatteryInformation()
        {
            if (IsPowerMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("PowerMenuUpdateIdeaBatteryInformation -> Power Menu already has value, skip this calling!");
                return;
            }
            try
            {
                Request request = new Request()
                {
                    Contract = "SystemInformation.Battery",
                    Command = "Get-BatteryInformation",
                    Payload = ""
                };
                // Every RPC probe follows this sequence: build a Request, send its JSON, log the
                // raw response, then branch on the error code before reading Payload. A null
                // response counts like an unsupported feature: nothing is added and the label is
                // left alone.
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Info("PowerMenuUpdateIdeaBatteryInformation Response for [" + request.Contract + "]: [" + request.Command + "]"
                    + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                    + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {

                        LogUtil.Logger.Info("AudioMenuUpdateSmartEngineNoiseCancelling -> IdeaNotebookAddin being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (payload != null)
                        {
                            var batteryInformationResponse = JsonConvert.DeserializeObject<HeartbeatMetrics.Model.BatteryInformation.BatteryInformationResponse>(payload);
                            // A null BatteryInformationList throws on Length; the catch logs it
                            // and Power stays unchanged.
                            if (batteryInformationResponse != null && batteryInformationResponse.BatteryInformationList.Length > 0)
                            {
                                menuList[MenuPage.Power].Add("BatteryInformation");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("PowerMenuUpdateIdeaBatteryInformation Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Reads the supported charge modes. It can add two Power names in one call, because the
        /// empty-page check runs only once, on entry.
        /// </summary>
        private static void PowerMenuUpdateIdeaConservationModeNExpressCharge()
        {
            if (IsPowerMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("PowerMenuUpdateIdeaConservationModeNExpressCharge -> Power Menu already has value, skip this calling!");
                return;
            }
            try
            {
                Request request = new Request()
                {
                    Contract = "SystemManagement.BatteryMgmt",
                    Command = "Get-BatteryChargeMode",
                    Payload = ""
                };
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Info("PowerMenuUpdateIdeaConservationModeNExpressCharge Response for [" + request.Contract + "]: [" + request.Command + "]"
                    + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                    + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {

                        LogUtil.Logger.Info("PowerMenuUpdateIdeaConservationModeNExpressCharge -> IdeaNotebookAddin being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (payload != null)
                        {
                            var batteryMgmtResponse = JsonConvert.DeserializeObject<Evritra.Modern.Contracts.SystemManagement.BatteryManagement.BatteryMgmtResponse>(payload);
                            if (batteryMgmtResponse != null && batteryMgmtResponse.SettingList != null)
                            {
                                // Only the first setting whose key is exactly
                                // "Supported-BatteryChargeMode", compared case-sensitively, is
                                // read. Without it nothing is added, but the success log line
                                // still runs.
                                Evritra.Modern.Contracts.Battery.Common.Setting settingSupportedBatteryLimitType =
                                    batteryMgmtResponse.SettingList.FirstOrDefault(
                                        o => o.Key == "Supported-BatteryChargeMode");
                                if (settingSupportedBatteryLimitType != null)
                                {
                                    bool ConservationModeSupportTag = false;
                                    bool IsExpressChargingSupportTag = false;
                                    
                                    // The setting value is a comma-separated list of mode names,
                                    // each compared with the enum member names ignoring case.
                                    // "Storage,Quick" adds ConservationMode and RapidCharge, and
                                    // "Quick" alone adds only RapidCharge. A null Value throws
                                    // into the catch.
                                    string[] bitValue = settingSupportedBatteryLimitType.Value.Split(',');
                                    if (bitValue.Any(o => EqualCultureIgnoreCase(o, Evritra.Modern.Contracts.SystemManagement.BatteryManagement.BatteryChargeMode.Storage.ToString())))
                                    {
                                        ConservationModeSupportTag = true;
                                        menuList[MenuPage.Power].Add("ConservationMode");
                                    }
                                    
                                    if (bitValue.Any(o => EqualCultureIgnoreCase(o, Evritra.Modern.Contracts.SystemManagement.BatteryManagement.BatteryChargeMode.Quick.ToString())))
                                    {
                                        IsExpressChargingSupportTag = true;
                                        menuList[MenuPage.Power].Add("RapidCharge");
                                    }
                                }

                                LogUtil.Logger.Info("PowerMenuUpdateIdeaConservationModeNExpressCharge BatteryChargeMode: Deserialize success");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("PowerMenuUpdateIdeaConservationModeNExpressCharge Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Adds AlwaysOnUSB whenever the USB charging status field is present in the payload,
        /// whatever its value. A payload without that field leaves HasValue false, and nothing is
        /// added.
        /// </summary>
        private static void PowerMenuUpdateAlwaysOnUSB()
        {
            if (IsPowerMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("PowerMenuUpdateAlwaysOnUSB -> Power Menu already has value, skip this calling!");
                return;
            }
            try
            {
                Request request = new Request()
                {
                    Contract = Evritra.Modern.Contracts.PowerProfile.ContractConstants.Get.ContractName,
                    Command = Evritra.Modern.Contracts.PowerProfile.ContractConstants.Get.CommandNameGetUSBChargingMode,
                    Payload = ""
                };
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Info("PowerMenuUpdateAlwaysOnUSB Response for [" + request.Contract + "]: [" + request.Command + "]"
                    + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                    + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {

                        LogUtil.Logger.Info("PowerMenuUpdateAlwaysOnUSB -> IdeaNotebookAddin being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (payload != null)
                        {
                            var powerProfileResponse = JsonConvert.DeserializeObject<PowerProfileResponse>(payload);
                            if (powerProfileResponse != null)
                            {
                                if (powerProfileResponse.USBChargingModeStatus.HasValue)
                                {
                                    menuList[MenuPage.Power].Add("AlwaysOnUSB");
                            LogUtil.Logger.Info("PowerMenuUpdateAlwaysOnUSB: Deserialize success");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("PowerMenuUpdateAlwaysOnUSB Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Requests the ITS mode with a payload that asks for UISupportGeekMode, and adds
        /// SmartPower when the reply qualifies.
        /// </summary>
        private static void PowerMenuUpdateIdeaIntelligentCooling()
        {
            if (IsPowerMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("PowerMenuUpdateIdeaIntelligentCooling -> Power Menu already has value, skip this calling!");
                return;
            }
            try
            {
                Request request = new Request()
                {
                    Contract = HeartbeatMetrics.Model.Power.ContractConstants.Get.ContractName,
                    Command = HeartbeatMetrics.Model.Power.ContractConstants.Get.CommandNameGetITSMode,
                    Payload = "{\"settingList\":[{\"key\":\"UISupportGeekMode\",\"value\":\"True\"}]}"
                };
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Info("PowerMenuUpdateIdeaIntelligentCooling Response for [" + request.Contract + "]: [" + request.Command + "]"
                    + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                    + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {

                        LogUtil.Logger.Info("PowerMenuUpdateIdeaIntelligentCooling -> IdeaNotebookAddin being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (payload != null)
                        {
                            var powerSettingsResponse = JsonConvert.DeserializeObject<HeartbeatMetrics.Model.Power.PowerSettingsResponse>(payload);
                            if (powerSettingsResponse != null)
                            {
                                // Fields missing from the reply keep these initial values, and
                                // errCodeGetSettings starts at 255, so a reply without ErrorCode
                                // never qualifies. ErrorCode 0 with IsDispatcher absent and
                                // ITSVersion 3 adds SmartPower. ErrorCode 0 with IsDispatcher
                                // false and ITSVersion 0 adds nothing.
                                int errCodeGetSettings = 255;
                                int version = 0;
                                bool isdispatcher = false;
                                if (powerSettingsResponse.ErrorCode.HasValue)
                                {
                                    errCodeGetSettings = powerSettingsResponse.ErrorCode.Value;
                                }
                                if (powerSettingsResponse.IsDispatcher.HasValue)
                                {
                                    isdispatcher = powerSettingsResponse.IsDispatcher.Value;
                                }
                                if (powerSettingsResponse.ITSVersion.HasValue)
                                {
                                    version = powerSettingsResponse.ITSVersion.Value;
                                }
                                if (errCodeGetSettings == 0)
                                {
                                    if (isdispatcher || version > 0)
                                    {
                                        menuList[MenuPage.Power].Add("SmartPower");
                                    }
                                }
                                LogUtil.Logger.Info("PowerMenuUpdateIdeaIntelligentCooling idea intelligent cooling: Deserialize success");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("PowerMenuUpdateIdeaIntelligentCooling Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Adds BatteryNightCharge when the mode is On or Off; a null mode or NotSupported adds
        /// nothing.
        /// </summary>
        private static void PowerMenuUpdateIdeaBatteryNightCharge()
        {
            if (IsPowerMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("PowerMenuUpdateIdeaBatteryNightCharge -> Power Menu already has value, skip this calling!");
                return;
            }
            try
            {
                Request request = new Request()
                {
                    Contract = "SystemManagement.BatteryMgmt",
                    Command = "Get-BatteryNightChargeMode",
                    Payload = ""
                };
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Info("PowerMenuUpdateIdeaBatteryNightCharge Response for [" + request.Contract + "]: [" + request.Command + "]"
                    + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                    + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {

                        LogUtil.Logger.Info("PowerMenuUpdateIdeaBatteryNightCharge -> IdeaNotebookAddin being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (payload != null)
                        {
                            var batteryMgmtResponse = JsonConvert.DeserializeObject<Evritra.Modern.Contracts.BatteryManagement.BatteryMgmtResponse>(payload);
                            if (batteryMgmtResponse != null && batteryMgmtResponse.BatteryNightChargeMode.HasValue
                                && batteryMgmtResponse.BatteryNightChargeMode != Evritra.Modern.Contracts.BatteryManagement.BatteryNightChargeModeType.NotSupported)
                            {
                                if (batteryMgmtResponse.BatteryNightChargeMode == Evritra.Modern.Contracts.BatteryManagement.BatteryNightChargeModeType.On)
                                {
                                    menuList[MenuPage.Power].Add("BatteryNightCharge");
                                }
                                else if (batteryMgmtResponse.BatteryNightChargeMode == Evritra.Modern.Contracts.BatteryManagement.BatteryNightChargeModeType.Off)
                                {
                                    menuList[MenuPage.Power].Add("BatteryNightCharge");
                                }
                                LogUtil.Logger.Info("PowerMenuUpdateIdeaBatteryNightCharge BatteryNightChargeMode: Deserialize success");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("PowerMenuUpdateIdeaBatteryNightCharge Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Asks for the flip-to-boot capability and adds FlipToBoot when a setting keyed
        /// "Supported" has the value 1. This probe does not log the response, and it reads the
        /// payload into the nested SettingList type, whose values are integers.
        /// </summary>
        private static void PowerMenuUpdateFlipToBoot()
        {
            if (IsPowerMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("PowerMenuUpdateFlipToBoot -> Power Menu already has value, skip this calling!");
                return;
            }
            try
            {
                Request request = new Request()
                {
                    Contract = "SystemManagement.FlipToBoot",
                    Command = "Get-Capability",
                    Payload = ""
                };
                bool Supported = false;
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {
                        LogUtil.Logger.Info("PowerMenuUpdateFlipToBoot -> DeviceSettingsSystemAddin being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (payload != null)
                        {
                            var settinglist = SerializeUtil.Serialization<SettingList>.FromJson(payload).SettingListItem;
                            // Every setting keyed "Supported" is checked, so two such entries that
                            // both hold 1 add FlipToBoot twice.
                            for (int i = 0; i < settinglist.Count; i++)
                            {
                                if (settinglist[i].Key == "Supported")
                                {
                                    Supported = settinglist[i].Value == 1;
                                    if (Supported)
                                    {
                                        menuList[MenuPage.Power].Add("FlipToBoot");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("PowerMenuUpdateFlipToBoot Exception: " + e.Message);
            }

        }

        /// <summary>
        /// Payload shape for the flip-to-boot reply: a JSON object whose settingList array holds
        /// key and value pairs.
        /// </summary>
        public sealed class SettingList : SerializeUtil.Serialization<SettingList>
        {
            [JsonProperty("settingList")]
            public List<Setting> SettingListItem { get; set; }
        }

        /// <summary>
        /// One key and value pair; Value is an int, and PowerMenuUpdateFlipToBoot compares it with
        /// 1.
        /// </summary>
        public sealed class Setting : SerializeUtil.Serialization<Setting>
        {
            [JsonProperty("key")]
            public string Key { get; set; }
            [JsonProperty("value")]
            public int Value { get; set; }
        }

        /// <summary>
        /// This method blocks until the battery enumeration completes, so its additions and its
        /// finally block finish within the first batch, before the later batches start.
        /// </summary>
        private static void PowerMenuUpdateThinkBatteryInformation()
        {
            if (IsPowerMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("PowerMenuUpdateThinkBatteryInformation -> Power Menu already has value, skip this calling!");
                return;
            }
            try
            {

                // Enumerates battery devices by blocking on the async WinRT call. The collection's
                // Count only bounds the index loop below; the devices themselves are not
                // inspected.
                DeviceInformationCollection picBatteryCollection = Windows.Devices.Enumeration.DeviceInformation.FindAllAsync(
                Battery.GetDeviceSelector(), null).GetAwaiter().GetResult();
                if (picBatteryCollection != null)
                {
                    int batteryCount = 0;
                    LogUtil.Logger.Info(string.Format("PowerMenuUpdateThinkBatteryInformation think battery {0}", picBatteryCollection.Count));
                    // tpRpcClient initialization must return 0 before any battery query. Any other
                    // value skips both battery loops, but the finally block still runs.
                    ThinkPowerClient.RpcClient tpRpcClient = new ThinkPowerClient.RpcClient();
                    int initValue = tpRpcClient.ClientInitialize();
                    if (0 == initValue)
                    {
                        // Battery indices here start at 1 and end at the enumerated count, and
                        // each status update that returns 0 counts as one readable battery. Three
                        // batteries returning 0, 5 and 0 give batteryCount 2 and add
                        // BatteryInformation once.
                        for (int batteryIndex = 1; batteryIndex <= picBatteryCollection.Count; batteryIndex++)
                        {
                            int updateValue = tpRpcClient.UpdateSmartBatteryStatus(batteryIndex);
                            LogUtil.Logger.Info(string.Format("power update smart battery status {0}", updateValue));
                            if (0 == updateValue)
                            {
                                batteryCount++;
                            }
                        }
                        if (batteryCount > 0)
                        {
                            menuList[MenuPage.Power].Add("BatteryInformation");
                        }
                        bool inSupport = false;
                        bool chargeContinuously = false;
                        int startChargeThreshold = 0;
                        int stopChargeThreshold = 0;
                        // Threshold queries use indices 1 through batteryCount.
                        // BatteryChargingThreshold is added once for every query that reports
                        // support, so two supporting batteries add it twice.
                        for (int i = 1; i <= batteryCount; i++)
                        {
                            tpRpcClient.ClientGetChargeThreshold(i, ref inSupport, ref chargeContinuously, ref startChargeThreshold, ref stopChargeThreshold);
                            if (inSupport == true)
                            {
                                menuList[MenuPage.Power].Add("BatteryChargingThreshold");
                            }
                        }
                    }
                    else
                    {
                        LogUtil.Logger.Info("PowerMenuUpdateThinkBatteryInformation Power rpc client init failed");
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("PowerMenuUpdateThinkBatteryInformation Exception: " + e.Message);
            }
            finally
            {
                // Old battery gauge Support criteria: brand = ThinkPad and enclosurtType 1 or 2
                if (Device.Smbios.Brand == BrandType.ThinkPad &&
                    (Device.Smbios.EvritraEnclosureType == Evritra.VantageService.Utilities.DeviceInformation.Smbios.Model.EnclosureType.Laptop1 ||
                     Device.Smbios.EvritraEnclosureType == Evritra.VantageService.Utilities.DeviceInformation.Smbios.Model.EnclosureType.Laptop2))
                {
                    // The finally block runs after success, an exception or a failed
                    // initialization alike, but not after the early return above, which is outside
                    // the try. It adds only to an empty Power page, so when the loop already added
                    // BatteryInformation, it is not added a second time.
                    if (menuList[MenuPage.Power].Count == 0)
                    {
                        // Smbios value base, don't need to execute WMI RPC at run-time, assign Think BatteryInformation directly            
                        menuList[MenuPage.Power].Add("BatteryInformation");
                    }
                }
            }
        }

        /// <summary>
        /// Returns early when isThink is true; otherwise it adds XPower based on the smart
        /// performance ability numbers.
        /// </summary>
        private static void PowerMenuUpdateSmartEnginePerformance()
        {
            if (IsPowerMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("PowerMenuUpdateSmartEnginePerformance -> Power Menu already has value, skip this calling!");
                return;
            }
            if (isThink)
            {
                LogUtil.Logger.Info("PowerMenuUpdateSmartEnginePerformance -> Think Machine, skip this calling!");
                return;
            }

            try
            {
                Request request = new Request()
                {
                    Contract = "Vantage.SmartEnginePerformance",
                    Command = "GetAbility",
                    Payload = ""
                };
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Info("PowerMenuUpdateSmartEnginePerformance Response for [" + request.Contract + "]: [" + request.Command + "]"
                         + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                         + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {
                        LogUtil.Logger.Info("WidgetMenuUpdatEvritraBatteryWidget -> SmartPerformanceAddin being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (payload != null)
                        {
                            var jo = JsonObject.Parse(payload);
                            // GetNamedNumber throws when a key is missing or not a number, so all
                            // four keys must be present or nothing is added. The int cast
                            // truncates, so 1.0 becomes 1.
                            var isPower = (int)jo.GetNamedNumber("isPower");
                            var F1003 = (int)jo.GetNamedNumber("F1003");
                            var F2007 = (int)jo.GetNamedNumber("F2007");
                            var F2008 = (int)jo.GetNamedNumber("F2008");

                            // Either condition is enough: F1003 = 4 with isPower = 0 adds XPower,
                            // and F1003 = 0 with isPower = 1 adds it too; both at 0 add nothing.
                            if (F1003 != 0 || isPower == 1)
                            {
                                menuList[MenuPage.Power].Add("XPower");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("PowerMenuUpdateSmartEnginePerformance Exception: " + e.Message);
            }

        }

        /// <summary>
        /// Uses two client initializations as capability tests instead of contract requests, so
        /// this probe never sets the cancel label. It can add both SmartStandby and AlwaysOnUSB,
        /// because the empty-page check runs only on entry.
        /// </summary>
        private static void PowerMenuUpdateThinkPowerPerformance()
        {
            if (IsPowerMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("PowerMenuUpdateThinkPowerPerformance -> Power Menu already has value, skip this calling!");
                return;
            }
            try
            {
                SmartStandbyClient.RpcClient ssRpcClient = new SmartStandbyClient.RpcClient();
                int ssInitValue = ssRpcClient.SmartStandbyClientInitialize();
                // An initialization result of 0 alone decides SmartStandby; this client is not
                // queried further.
                if (0 == ssInitValue)
                {
                    menuList[MenuPage.Power].Add("SmartStandby");
                }
                bool isAlwaysOnUsbCapable = false;
                ThinkPowerClient.RpcClient tpRpcClient = new ThinkPowerClient.RpcClient();
                int tpInitValue = tpRpcClient.ClientInitialize();
                if (0 == tpInitValue)
                {
                    // Asked only after tpRpcClient initialization returned 0; otherwise
                    // isAlwaysOnUsbCapable stays false and nothing is added.
                    tpRpcClient.ClientIsAlwaysOnUsbCapable(out isAlwaysOnUsbCapable);
                    if (true == isAlwaysOnUsbCapable)
                    {
                        menuList[MenuPage.Power].Add("AlwaysOnUSB");
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("PowerMenuUpdateThinkPowerPerformance Exception: " + e.Message);
            }

        }
        #endregion

        #region Audio
        /// <summary>
        /// Guard shared by the Audio probes; the first-batch noise cancelling and earphone entries
        /// make the second-batch Audio probes skip.
        /// </summary>
        private static bool IsAudioMenuHasValue()
        {
            return menuList[MenuPage.Audio].Count > 0;
        }

        /// <summary>
        /// Asks the audio profile contract for capabilities, with a request payload holding one
        /// setting list that contains APIFirst=True. It adds the Audio entry when the
        /// IsDolbyAudioProfile capability is "true" in any case.
        /// </summary>
        private static void AudioMenuUpdateDolbySettings()
        {
            if (IsAudioMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("AudioMenuUpdateDolbySettings -> Audio Menu already has value, skip this calling!");
                return;
            }
            try
            {
                

                Evritra.Multimedia.PayloadTypes.Setting Setting = new Evritra.Multimedia.PayloadTypes.Setting()
                {
                    Key = "APIFirst",
                    Value = "True"
                };

                Evritra.Multimedia.PayloadTypes.SettingList SettingList = new Evritra.Multimedia.PayloadTypes.SettingList();
                SettingList.Setting.Add(Setting);

                AudioProfileStateRequest audioProfileStateReq = new AudioProfileStateRequest();
                audioProfileStateReq.SettingList.Add(SettingList);

                Request request = new Request()
                {
                    Contract = "SystemManagement.AudioProfile",
                    Command = "Get-Capability",
                    Payload = Newtonsoft.Json.JsonConvert.SerializeObject(audioProfileStateReq)
                };
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Info("AudioMenuUpdateDolbySettings Response for [" + request.Contract + "]: [" + request.Command + "]"
                    + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                    + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {
                        LogUtil.Logger.Info("AudioMenuUpdateDolbySettings -> MultimediaAddin being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (payload != null)
                        {
                            var capabilityRes = Newtonsoft.Json.JsonConvert.DeserializeObject<Evritra.Multimedia.PayloadTypes.CapabilityResponse>(payload);
                            // Only the first capability list entry is searched. The ?. makes a
                            // null capabilityRes compare as false, so the probe ends without an
                            // entry; a null CapabilityList throws into the catch.
                            if (capabilityRes?.CapabilityList.Count > 0 && capabilityRes.CapabilityList[0].Capability != null)
                            {
                                Evritra.Multimedia.PayloadTypes.Capability Capability = capabilityRes.CapabilityList[0].Capability
                                    .Find(i => i.Key == "IsDolbyAudioProfile");
                                // Value is lower-cased before comparing, so "TRUE" and "True" both
                                // add the entry, while a matching capability with a null value
                                // throws into the catch.
                                if (Capability != null && Capability.Value.ToLower() == "true")
                                {
                                    menuList[MenuPage.Audio].Add("Dolby");                                   
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("AudioMenuUpdateDolbySettings Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Adds Microphone for each setting in the first setting list whose key is
        /// Microphone-Supported and whose value is True, both compared ordinally and ignoring case.
        /// </summary>
        private static void AudioMenuUpdateMicrophoneSettings()
        {
            if (IsAudioMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("AudioMenuUpdateMicrophoneSettings -> Audio Menu already has value, skip this calling!");
                return;
            }
            try
            {
                Request request = new Request()
                {
                    Contract = "SystemManagement.Audio",
                    Command = "Get-MicrophoneSettings",
                    Payload = ""
                };
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Info("AudioMenuUpdateMicrophoneSettings Response for [" + request.Contract + "]: [" + request.Command + "]"
                    + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                    + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {
                        LogUtil.Logger.Info("AudioMenuUpdateMicrophoneSettings -> MultimediaAddin being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (payload != null)
                        {
                            var microphoneSettingsResponse =
                            JsonConvert.DeserializeObject<Evritra.Multimedia.PayloadTypes.Microphone.MicrophoneSettingsResponse>(payload);
                            if (microphoneSettingsResponse != null && microphoneSettingsResponse.SettingList != null &&
                                microphoneSettingsResponse.SettingList.Count > 0 &&
                                microphoneSettingsResponse.SettingList[0].Setting != null)
                            {
                                foreach (Evritra.Multimedia.PayloadTypes.Setting setting in microphoneSettingsResponse.SettingList[0].Setting)
                                {
                                    if (EqualOrdinalIgnoreCase(setting.Key, "Microphone-Supported") && EqualOrdinalIgnoreCase(setting.Value, "True"))
                                    {
                                        menuList[MenuPage.Audio].Add("Microphone");
                                    }
                                }
                                LogUtil.Logger.Info("AudioMenuUpdateMicrophoneSettings Microphone: Deserialize success");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("AudioMenuUpdateMicrophoneSettings Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Adds NoiseCancelling when the payload parses as true and isThink is false.
        /// </summary>
        private static void AudioMenuUpdateSmartEngineNoiseCancelling()
        {
            if (IsAudioMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("AudioMenuUpdateSmartEngineNoiseCancelling -> Audio Menu already has value, skip this calling!");
                return;
            }
            try
            {
                Request request = new Request()
                {
                    Contract = "Vantage.SmartNoiseCancelledAddin",
                    Command = "GetNoiseCancelledAbility",
                    Payload = ""
                };
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Info("AudioMenuUpdateSmartEngineNoiseCancelling Response for [" + request.Contract + "]: [" + request.Command + "]"
                         + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                         + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {
                        LogUtil.Logger.Info("AudioMenuUpdateSmartEngineNoiseCancelling -> SmartNoiseCancelledAddin being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (payload != null)
                        {
                            // bool.Parse accepts only "True" or "False" in any case, with
                            // surrounding whitespace allowed. Any other payload, such as "1",
                            // throws FormatException, which the catch logs.
                            var result = bool.Parse(payload);

                            // isThink is checked only after the request, so the request is still
                            // sent when isThink is true and can still set the cancel label.
                            if (result && !isThink)
                            {
                                menuList[MenuPage.Audio].Add("NoiseCancelling");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("AudioMenuUpdateSmartEngineNoiseCancelling Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Reads show_tws from the payload, and only the exact value 2 adds EarphoneTWS. The values
        /// 0, 1 or 3 add nothing, and a missing key throws into the catch.
        /// </summary>
        private static void AudioMenuUpdateSmartEngineEarphoneTWS()
        {
            if (IsAudioMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("AudioMenuUpdateSmartEngineEarphoneTWS -> Audio Menu already has value, skip this calling!");
                return;
            }
            try
            {
                Request request = new Request()
                {
                    Contract = "Vantage.SmartEngine.EarphoneTWS",
                    Command = "GetStatus",
                    Payload = ""
                };
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Info("AudioMenuUpdateSmartEngineEarphoneTWS Response for [" + request.Contract + "]: [" + request.Command + "]"
                         + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                         + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {
                        LogUtil.Logger.Info("AudioMenuUpdateSmartEngineEarphoneTWS -> SmartNoiseCancelledAddin being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (payload != null)
                        {
                            var jo = JsonObject.Parse(payload);
                            var showTWS = (int)jo.GetNamedNumber("show_tws");

                            if (showTWS == 2)
                            {
                                //only support easywave(TWS) menu
                                menuList[MenuPage.Audio].Add("EarphoneTWS");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("AudioMenuUpdateSmartEngineEarphoneTWS Exception: " + e.Message);
            }
        }
        #endregion

        #region input accessories
        /// <summary>
        /// Guard shared by the Input probes in all three batches.
        /// </summary>
        private static bool IsInputMenuHasValue()
        {
            return menuList[MenuPage.Input].Count > 0;
        }

        /// <summary>
        /// Adds KeyboardBacklight when the keyboard reports a backlight level. It then asks the
        /// smart sense contract and removes the entry again when automatic backlight control is
        /// reported, so the page can stay empty for the next Input probe. Both requests reuse the
        /// same request, responseStr, errorcode and payload variables.
        /// </summary>
        private static void InputMenuUpdateKeyboardBacklight()
        {
            if (IsInputMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("InputMenuUpdateKeyboardBacklight -> Input Menu already has value, skip this calling!");
                return;
            }
            try
            {
                Request request = new Request()
                {
                    Contract = KeyboardContractConstants.Get.ContractName,
                    Command = KeyboardContractConstants.Get.CommandNameGetBacklight,
                    Payload = ""
                };
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Info("InputMenuUpdateKeyboardBacklight Response for [" + request.Contract + "]: [" + request.Command + "]"
                         + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                         + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {
                        LogUtil.Logger.Info("InputMenuUpdateKeyboardBacklight -> IdeaNotebookAddin being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (payload != null)
                        {
                            var ksRes = Newtonsoft.Json.JsonConvert.DeserializeObject<KeyboardSettingsResponse>(payload);
                            // The null-conditional chain means a null response, list or item
                            // collection leaves settingBacklight null, and nothing is added.
                            var settingBacklight = ksRes?.List?.Items?.FirstOrDefault(i => i.key == KeyboardContractConstants.Get.ValueKeyboardBacklightLevel);
                            if (settingBacklight != null)
                            {
                                BacklightMaxLevelType backlightLevel = BacklightMaxLevelType.NoCapability;
                                // The level string must parse to a BacklightMaxLevelType other
                                // than NoCapability. A failed parse also leaves NoCapability, so
                                // both cases add nothing.
                                if (Enum.TryParse(settingBacklight.value, out backlightLevel) && backlightLevel != BacklightMaxLevelType.NoCapability)
                                {
                                    // Added before the second request, so if that request fails or
                                    // throws after this point the entry stays in Input.
                                    menuList[MenuPage.Input].Add("KeyboardBacklight");

                                    request = new Request()
                                    {
                                        Contract = SmartSenseContractConstants.Get.ContractName,
                                        Command = SmartSenseContractConstants.Get.CommnadGetCapabilityes,
                                        Payload = ""
                                    };
                                    responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                                    LogUtil.Logger.Info("InputMenuUpdateKeyboardBacklight Response for [" + request.Contract + "]: [" + request.Command + "]"
                                             + Environment.NewLine + "request:" + Environment.NewLine + request.Command
                                             + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                                    if (responseStr != null)
                                    {
                                        errorcode = Response.FromJson(responseStr).ErrorCode;
                                        //check service RPC is available or not
                                        if (IsServiceRPCNotAavailable(errorcode))
                                        {
                                            UpdateMenuCancelLabel(errorcode);
                                            // Returns with KeyboardBacklight still listed and
                                            // skips the backlight log line below.
                                            return;
                                        }

                                        else
                                        {
                                            payload = Response.FromJson(responseStr).Payload;
                                            if (payload != null)
                                            {
                                                var caps = Newtonsoft.Json.JsonConvert.DeserializeObject<Evritra.Modern.Contracts.SmartSense.CapabilityResponse>(payload);
                                                // If deserialization yields null, this access throws
                                                // into the outer catch and KeyboardBacklight stays
                                                // listed.
                                                if (caps.CapabilityList != null)
                                                {
                                                    if (caps.CapabilityList.Any(o => EqualCultureIgnoreCase(o.Key, SmartSenseContractConstants.Get.szAutoKeyboardBacklightControl) && EqualCultureIgnoreCase(o.Value, bool.TrueString)))
                                                    {
                                                        // Removes one occurrence. This probe adds the name
                                                        // once and the page was empty on entry, so Input
                                                        // normally becomes empty again, and
                                                        // InputMenuUpdateIdeaKeyboardTopRow, next in the
                                                        // same task, still probes.
                                                        menuList[MenuPage.Input].Remove("KeyboardBacklight");
                                                    }

                                                    LogUtil.Logger.Info("InputMenuUpdateKeyboardBacklight smartsense: Deserialize success");
                                                }
                                            }
                                        }
                                    }
                                }
                                LogUtil.Logger.Info("InputMenuUpdateKeyboardBacklight backlight: Deserialize success");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("InputMenuUpdateKeyboardBacklight Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Adds TopRow when the keyboard settings contain the prime key item with errorCode 0; any
        /// other errorCode adds nothing.
        /// </summary>
        private static void InputMenuUpdateIdeaKeyboardTopRow()
        {
            if (IsInputMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("InputMenuUpdateIdeaKeyboardTopRow -> Input Menu already has value, skip this calling!");
                return;
            }
            try
            {
                Request request = new Request()
                {
                    Contract = KeyboardContractConstants.Get.ContractName,
                    Command = KeyboardContractConstants.Get.CommandNameGetPrimeKey,
                    Payload = ""
                };
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Info("InputMenuUpdateIdeaKeyboardTopRow Response for [" + request.Contract + "]: [" + request.Command + "]"
                         + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                         + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {
                        LogUtil.Logger.Info("InputMenuUpdateIdeaKeyboardTopRow -> IdeaNotebookAddin being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (payload != null)
                        {
                            var ksRes = Newtonsoft.Json.JsonConvert.DeserializeObject<KeyboardSettingsResponse>(payload);
                            if (ksRes != null && ksRes.List != null && ksRes.List.Items != null)
                            {
                                // The item key is compared case-sensitively with ==.
                                var settingPrimeKey = ksRes.List.Items.FirstOrDefault(i => i.key == KeyboardContractConstants.Get.ValuePrimeKey);
                                if (settingPrimeKey != null)
                                {
                                    if (settingPrimeKey.errorCode == 0)
                                    {
                                        menuList[MenuPage.Input].Add("TopRow");
                                    }
                                }
                                LogUtil.Logger.Info("InputMenuUpdateIdeaKeyboardTopRow PrimeKey: Deserialize success");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("InputMenuUpdateIdeaKeyboardTopRow Exception: " + e.Message);
            }
        }

        /// <summary>
        /// This Request sets no Payload. UserDefinedKey is added only when Support is exactly the
        /// string "1"; "true" or " 1" add nothing.
        /// </summary>
        private static void InputMenuUpdateIdeaUserDefinedKey()
        {
            if (IsInputMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("InputMenuUpdateIdeaUserDefinedKey -> Input Menu already has value, skip this calling!");
                return;
            }
            try
            {
                Request request = new Request()
                {
                    Contract = "SystemUtilities.IdeaKBDManager.UserDefinedKey",
                    Command = "Get-UserDefinedKey"
                };
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Info("InputMenuUpdateIdeaUserDefinedKey Response for [" + request.Contract + "]: [" + request.Command + "]"
                         + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                         + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {
                        LogUtil.Logger.Info("InputMenuUpdateIdeaUserDefinedKey -> IdeaKBDManagerAddin being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (payload != null)
                        {
                            var response = JsonConvert.DeserializeObject<HeartbeatMetrics.Model.IdeaKBDManager.UserDefinedKeyResponse>(payload);
                            if (response != null && response.Support == "1")
                            {
                                menuList[MenuPage.Input].Add("UserDefinedKey");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("InputMenuUpdateIdeaUserDefinedKey Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Can add CapsLkOSD, NumLkOSD or both in one call, because the empty-page check ran once
        /// on entry.
        /// </summary>
        private static void InputMenuUpdateIdeaOsdIntegration()
        {
            if (IsInputMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("InputMenuUpdateIdeaOsdIntegration -> Input Menu already has value, skip this calling!");
                return;
            }
            try
            {
                Request request = new Request()
                {
                    Contract = "SystemUtilities.IdeaKBDManager.HotkeyOSD",
                    Command = "Get-CapsNumLkOSDStatus",
                    Payload = ""
                };
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Info("InputMenuUpdateIdeaOsdIntegration Response for [" + request.Contract + "]: [" + request.Command + "]"
                         + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                         + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {
                        LogUtil.Logger.Info("InputMenuUpdateIdeaOsdIntegration -> IdeaKBDManagerAddin being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (payload != null)
                        {
                            var response = JsonConvert.DeserializeObject<HeartbeatMetrics.Model.HotkeyOSD.OSDStatusResponse>(payload);
                            if (response != null && response.OSDList != null)
                            {
                                foreach (var item in response.OSDList)
                                {
                                    if (item.Status != HeartbeatMetrics.Model.HotkeyOSD.OSDStatusType.NotSupported)
                                    {
                                        // Only On and Off produce a name. A status that is neither
                                        // of them nor NotSupported gets an empty name, and the
                                        // continue skips it. Types other than CapsLk and NumLk
                                        // pass through the switch without an entry.
                                        string name = (item.Status == HeartbeatMetrics.Model.HotkeyOSD.OSDStatusType.On) ? "On" : ((item.Status == HeartbeatMetrics.Model.HotkeyOSD.OSDStatusType.Off) ? "Off" : "");
                                        if (name.Length == 0)
                                        {
                                            continue;
                                        }

                                        switch (item.Type)
                                        {
                                            case HeartbeatMetrics.Model.HotkeyOSD.OSDType.CapsLk:
                                                menuList[MenuPage.Input].Add("CapsLkOSD");
                                                break;
                                            case HeartbeatMetrics.Model.HotkeyOSD.OSDType.NumLk:
                                                menuList[MenuPage.Input].Add("NumLkOSD");
                                                break;
                                        }
                                    }
                                }
                                LogUtil.Logger.Info("InputMenuUpdateIdeaOsdIntegration CapsNumLk: Deserialize success");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("InputMenuUpdateIdeaOsdIntegration Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Adds PrecisionTouchPad when Support is true. Here an empty payload string also ends the
        /// probe, not only a null one.
        /// </summary>
        private static void InputMenuUpdatePrecisionTouchPad()
        {
            if (IsInputMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("InputMenuUpdatePrecisionTouchPad -> Input Menu already has value, skip this calling!");
                return;
            }
            try
            {
                Request request = new Request()
                {
                    Contract = "SystemManagement.PrecisionTouchPad",
                    Command = "Get-PrecisionTouchPad",
                    Payload = ""
                };
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Info("InputMenuUpdatePrecisionTouchPad Response for [" + request.Contract + "]: [" + request.Command + "]"
                         + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                         + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {
                        LogUtil.Logger.Info("InputMenuUpdatePrecisionTouchPad -> SmartInteractAddin being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (string.IsNullOrEmpty(payload))
                        {
                            return;
                        }

                        var response = JsonConvert.DeserializeObject<DeviceSettingsHeartbeatAddin.Model.PrecisionTouchPad.TouchPadResponse>(payload);
                        if (response == null || !response.Support)
                        {
                            return;
                        }

                        menuList[MenuPage.Input].Add("PrecisionTouchPad");
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("InputMenuUpdatePrecisionTouchPad Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Adds IdeaFnCtrlSwap when Support is true. This name differs from the FnCtrlSwap entry
        /// that the ThinkKBD probe adds, so the two are told apart in the log.
        /// </summary>
        private static void InputMenuUpdateIdeaFnCtrlSwap()
        {
            if (IsInputMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("InputMenuUpdateIdeaFnCtrlSwap -> Input Menu already has value, skip this calling!");
                return;
            }
            try
            {
                Request request = new Request()
                {
                    Contract = "SystemManagement.FnCtrlSwap",
                    Command = "Get-FnCtrlSwap",
                    Payload = ""
                };
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Info("InputMenuUpdateIdeaFnCtrlSwap Response for [" + request.Contract + "]: [" + request.Command + "]"
                         + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                         + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {
                        LogUtil.Logger.Info("InputMenuUpdateIdeaFnCtrlSwap -> DeviceSettingsSystemAddin being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (payload != null)
                        {
                            var response = JsonConvert.DeserializeObject<DeviceSettingsHeartbeatAddin.Model.IdeaFnCtrlSwap.FnCtrlResponse>(payload);
                            if (response == null || !response.Support)
                            {
                                return;
                            }

                            menuList[MenuPage.Input].Add("IdeaFnCtrlSwap");
                            LogUtil.Logger.Info("InputMenuUpdateIdeaFnCtrlSwap IdeaFnCtrlSwap: Deserialize success");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("InputMenuUpdateIdeaFnCtrlSwap Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Reads the keyboard manager capability list once and turns four of its flags into Input
        /// entries. The flags start false, so a reply without List.Items adds nothing.
        /// </summary>
        private static void InputMenuUpdateThinkKBDManagerFunction()
        {
            if (IsInputMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("InputMenuUpdateThinkKBDManagerFunction -> Input Menu already has value, skip this calling!");
                return;
            }
            try
            {
                bool primaryFunction = false;
                bool useDefinedKey = false;
                bool fnStick = false;
                bool fnLock = false;
                bool fnCtrlSwap = false;
                bool keyboardMap = false;

                Request request = new Request()
                {
                    Contract = HeartbeatMetrics.Model.ThinkKBDManager.KBDManagerContractConstants.Get.ContractName,
                    Command = HeartbeatMetrics.Model.ThinkKBDManager.KBDManagerContractConstants.Get.CommandNameGetCapabilities,
                    Payload = ""
                };
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Info("InputMenuUpdateThinkKBDManagerFunction Response for [" + request.Contract + "]: [" + request.Command + "]"
                         + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                         + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {
                        LogUtil.Logger.Info("WidgetMenuUpdatEvritraBatteryWidget -> ThinkKBDAddin being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (payload != null)
                        {
                            var response = JsonConvert.DeserializeObject<HeartbeatMetrics.Model.ThinkKBDManager.CapabilityResponse>(payload);
                            if (response != null && response.List != null && response.List.Items != null)
                            {
                                primaryFunction = ThinkKBDManager_ExistItem(response.List.Items, HeartbeatMetrics.Model.ThinkKBDManager.KBDManagerContractConstants.Get.PrimaryFunction);
                                useDefinedKey = ThinkKBDManager_ExistItem(response.List.Items, HeartbeatMetrics.Model.ThinkKBDManager.KBDManagerContractConstants.Get.UserDefinedKey);
                                fnStick = ThinkKBDManager_ExistItem(response.List.Items, HeartbeatMetrics.Model.ThinkKBDManager.KBDManagerContractConstants.Get.FnStickKey);
                                fnLock = ThinkKBDManager_ExistItem(response.List.Items, HeartbeatMetrics.Model.ThinkKBDManager.KBDManagerContractConstants.Get.FnLock);
                                fnCtrlSwap = ThinkKBDManager_ExistItem(response.List.Items, HeartbeatMetrics.Model.ThinkKBDManager.KBDManagerContractConstants.Get.FnCtrlSwap);
                                keyboardMap = ThinkKBDManager_ExistItem(response.List.Items, HeartbeatMetrics.Model.ThinkKBDManager.KBDManagerContractConstants.Get.KeyboardMap);
                            }

                            if (useDefinedKey)
                            {
                                menuList[MenuPage.Input].Add("UserDefinedKey");
                            }
                            if (fnCtrlSwap)
                            {
                                menuList[MenuPage.Input].Add("FnCtrlSwap");
                            }

                            // PrimaryFunction and FnStickKey both map to KeyboardTopRow. When both
                            // are true the name is added twice, which still gives a single "1" for
                            // the page.
                            if (primaryFunction)
                            {
                                menuList[MenuPage.Input].Add("KeyboardTopRow");
                            }
                            if (fnStick)
                            {
                                menuList[MenuPage.Input].Add("KeyboardTopRow");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("InputMenuUpdateThinkKBDManagerFunction InnerException: " + e.Message);
            }
        }


        #endregion

        #region gesture
        private static bool IsGestureMenuHasValue()
        {
            return menuList[MenuPage.Gesture].Count > 0;
        }

        /// <summary>
        /// Adds touchpad, touchscreen and airgesture in lower case, one for each matching
        /// *Supported setting equal to 1. Unknown keys are ignored, and if a key repeats the last
        /// value wins. TouchpadSupported 1 with AirGestureSupported 0 adds only touchpad.
        /// </summary>
        private static void GestureMenuUpdateIdeaSmartGesture()
        {
            if (IsGestureMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("GestureMenuUpdateIdeaSmartGesture -> Gesture Menu already has value, skip this calling!");
                return;
            }
            try
            {
                Request request = new Request()
                {
                    Contract = "SystemManagement.SmartGesture",
                    Command = "Get-AllSettings",
                    Payload = ""
                };
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Info("GestureMenuUpdateIdeaSmartGesture Response for [" + request.Contract + "]: [" + request.Command + "]"
                         + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                         + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {
                        LogUtil.Logger.Info("GestureMenuUpdateIdeaSmartGesture -> SmartInteractAddin being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (payload != null)
                        {
                            var response = JsonConvert.DeserializeObject<HeartbeatMetrics.Model.SmartGesture.SGSettingsResponse>(payload);
                            if (response != null && response.SettingList != null)
                            {
                                int TouchpadSupported = 0;
                                int TouchscreenSupported = 0;
                                int AirGestureSupported = 0;

                                int Touchpad = 0;
                                int Touchscreen = 0;
                                int AirGesture = 0;

                                foreach (HeartbeatMetrics.Model.SmartGesture.Setting sg in response.SettingList)
                                {
                                    switch (sg.Key)
                                    {
                                        case "Touchpad":
                                            Touchpad = sg.Value;
                                            break;
                                        case "TouchpadSupported":
                                            TouchpadSupported = sg.Value;
                                            break;
                                        case "Touchscreen":
                                            Touchscreen = sg.Value;
                                            break;
                                        case "TouchscreenSupported":
                                            TouchscreenSupported = sg.Value;
                                            break;
                                        case "AirGesture":
                                            AirGesture = sg.Value;
                                            break;
                                        case "AirGestureSupported":
                                            AirGestureSupported = sg.Value;
                                            break;
                                    }
                                }

                                if (TouchpadSupported == 1)
                                {
                                    menuList[MenuPage.Gesture].Add("touchpad");
                                }
                                if (TouchscreenSupported == 1)
                                {
                                    menuList[MenuPage.Gesture].Add("touchscreen");
                                }
                                if (AirGestureSupported == 1)
                                {
                                    menuList[MenuPage.Gesture].Add("airgesture");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("GestureMenuUpdateIdeaSmartGesture Exception: " + e.Message);
            }
        }
        #endregion

        #region widget
        private static bool IsWidgetMenuHasValue()
        {
            return menuList[MenuPage.Widget].Count > 0;
        }

        /// <summary>
        /// Checks the registry only: it opens the class registration key read-only under
        /// HKEY_CLASSES_ROOT and adds Toolbar when the key exists. An absent key gives null and
        /// adds nothing. No RPC call is made, so this probe never sets the cancel label.
        /// </summary>
        private static void WidgetMenuUpdatEvritraBatteryGauge()
        {
            if (IsWidgetMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("WidgetMenuUpdatEvritraBatteryGauge -> Widget Menu already has value, skip this calling!");
                return;
            }
            try
            {
                {
                    using (RegistryKey rk = Registry.ClassesRoot.OpenSubKey("CLSID\\\\{E303DE81-073F-438A-B0D3-11C27526F607}", false))
                    {
                        if (rk != null)
                        {
                            menuList[MenuPage.Widget].Add("Toolbar");
                            rk.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("WidgetMenuUpdatEvritraBatteryGauge Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Adds BatteryWidget for any non-null payload without looking at its content; the Request
        /// sets no Payload.
        /// </summary>
        private static void WidgetMenuUpdatEvritraBatteryWidget()
        {
            if (IsWidgetMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("WidgetMenuUpdatEvritraBatteryWidget -> Widget Menu already has value, skip this calling!");
                return;
            }
            try
            {
                Request request = new Request()
                {
                    Contract = "BatteryWidget",
                    Command = "Get-BatteryWidgetStatus"
                };
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Info("WidgetMenuUpdatEvritraBatteryWidget Response for [" + request.Contract + "]: [" + request.Command + "]"
                         + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                         + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {
                        LogUtil.Logger.Info("WidgetMenuUpdatEvritraBatteryWidget -> BatteryWidgetAddin being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (payload != null)
                        {
                            menuList[MenuPage.Widget].Add("BatteryWidget");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("WidgetMenuUpdatEvritraBatteryWidget Exception: " + e.Message);
            }
        }
        #endregion

        #region privacyProtection

        private static bool IsPrivacyProtectionMenuHasValue()
        {
            return menuList[MenuPage.PrivacyProtection].Count > 0;
        }

        /// <summary>
        /// Adds PrivacyProtection when the PrivacyProtectionSupported setting equals 1; the switch
        /// passes over every other key in the list.
        /// </summary>
        private static void PrivacyProtectionMenuUpdatePrivacyProtection()
        {
            if (IsPrivacyProtectionMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("PrivacyProtectionMenuUpdatePrivacyProtection -> PrivacyProtection Menu already has value, skip this calling!");
                return;
            }
            try
            {
                Request request = new Request()
                {
                    Contract = "SystemManagement.PrivacyProtection",
                    Command = "Get-AllSettings",
                    Payload = ""
                };
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Info("Response for [" + request.Contract + "]: [" + request.Command + "]"
                         + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                         + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {
                        LogUtil.Logger.Info("PrivacyProtectionMenuUpdatePrivacyProtection -> SmartInteractAddin being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (payload != null)
                        {
                            var response = JsonConvert.DeserializeObject<DeviceSettingsHeartbeatAddin.Model.PrivacyProtection.PrivacyProtectionResponse>(payload);
                            if (response != null && response.SettingList != null)
                            {
                                int privacyProtectionSupported = 0;
                                int Touchpad = 0;
                                int TouchpadSupported = 0;
                                int Touchscreen = 0;
                                int TouchscreenSupported = 0;
                                int AirGesture = 0;
                                int AirGestureSupported = 0;
                                foreach (DeviceSettingsHeartbeatAddin.Model.PrivacyProtection.Setting sg in response.SettingList)
                                {
                                    switch (sg.Key)
                                    {
                                        case "PrivacyProtectionSupported":
                                            privacyProtectionSupported = sg.Value;
                                            break;
                                    }
                                }

                                if (privacyProtectionSupported == 1)
                                {
                                    menuList[MenuPage.PrivacyProtection].Add("PrivacyProtection");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("PrivacyProtectionMenuUpdatePrivacyProtection Exception: " + e.Message);
            }
        }
        #endregion
        #region Advanced Device Settings
        private static bool IsAdvancedDeviceSettingsMenuHasValue()
        {
            return menuList[MenuPage.AdvancedSettings].Count > 0;
        }
        /// <summary>
        /// Adds one AdvancedSettings entry for each true BIOS function flag, except that
        /// BiosAssistant adds two: BiosAssistant and PCReset. SecureWipe and LogoDIY true with the
        /// rest false give [secureWipe, LogoDIY].
        /// </summary>
        private static void AdvancedDeviceSettingsMenuUpdateProductivity_GetBIOSAssisFeature()
        {
            if (IsAdvancedDeviceSettingsMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("AdvancedDeviceSettingsMenuUpdateProductivity_GetBIOSAssisFeature -> AdvancedDeviceSettings Menu already has value, skip this calling!");
                return;
            }
            try
            {
                Request request = new Request()
                {
                    Contract = "Bios.Assistant",
                    Command = "Get-SupportFunction",
                    Payload = ""
                };
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Info("AdvancedDeviceSettingsMenuUpdateProductivity_GetBIOSAssisFeature Response for [" + request.Contract + "]: [" + request.Command + "]"
                         + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                         + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {
                        LogUtil.Logger.Info("AdvancedDeviceSettingsMenuUpdateProductivity_GetBIOSAssisFeature -> SelveZo being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (payload != null)
                        {
                            // The flags are independent, so the order of the added names follows
                            // the order of the if statements below, not the order in the payload.
                            var response = JsonConvert.DeserializeObject<SelveZo.PayloadTypes.BiosFunction>(payload);
                            if (response != null)
                            {
                                if (response.SecureWipe)
                                {
                                    menuList[MenuPage.AdvancedSettings].Add("secureWipe");
                                }
                                if (response.SetupUtility)
                                {
                                    menuList[MenuPage.AdvancedSettings].Add("SetupUtility");
                                }
                                if (response.InterruptMenu)
                                {
                                    menuList[MenuPage.AdvancedSettings].Add("InterruptMenu");
                                }
                                if (response.BiosAssistant)
                                {
                                    menuList[MenuPage.AdvancedSettings].Add("BiosAssistant");
                                    menuList[MenuPage.AdvancedSettings].Add("PCReset");
                                }
                                if (response.LogoDIY)
                                {
                                    menuList[MenuPage.AdvancedSettings].Add("LogoDIY");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("AdvancedDeviceSettingsMenuUpdateProductivity_GetBIOSAssisFeature Exception: " + e.Message);
            }
        }
        /// <summary>
        /// Returns true only when the BIOS capability reports GPU mode 2 or 3. Any other mode, a
        /// null response or payload, an RPC-unavailable code (which also sets the label) or an
        /// exception all return false. It has no empty-page guard; its caller does that check.
        /// </summary>
        private static bool Productivity_GetGPUModeCapability()
        {
            try
            {
                Request request = new Request()
                {
                    Contract = "Bios.Assistant",
                    Command = "Get-BiosCapability",
                    Payload = ""
                };
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Info("Productivity_GetGPUModeCapability Response for [" + request.Contract + "]: [" + request.Command + "]"
                         + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                         + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {
                        LogUtil.Logger.Info("Productivity_GetGPUModeCapability -> SelveZo being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (payload != null)
                        {
                            var response = JsonConvert.DeserializeObject<SelveZo.PayloadTypes.BiosCapability>(payload);
                            if (response != null)
                            {
                                LogUtil.Logger.Info($"Get GPU Mode Caps: {response.SupportGPUMode}");
                                // 2: automatic switching, 3: discrete GPU
                                if (response.SupportGPUMode == 2u || response.SupportGPUMode == 3u)
                                {
                                    LogUtil.Logger.Info($"Support GPU Mode wave1");
                                    return true;
                                }
                                else
                                {
                                    LogUtil.Logger.Info("Not for GPU Mode wave1");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("Productivity_GetGPUModeCapability Exception: " + e.Message);
                return false;
            }
            return false;
        }

        private static void AdvancedDeviceSettingsMenuUpdateProductivity_GetGPUMode()
        {
            if (IsAdvancedDeviceSettingsMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("AdvancedDeviceSettingsMenuUpdateProductivity_GetBIOSAssisFeature -> AdvancedDeviceSettings Menu already has value, skip this calling!");
                return;
            }
            try
            {
                // GpuMode is added at most once, and only from this helper's result.
                if (Productivity_GetGPUModeCapability()) 
                {
                    menuList[MenuPage.AdvancedSettings].Add("GpuMode");
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("AdvancedDeviceSettingsMenuUpdateProductivity_GetBIOSAssisFeature Exception: " + e.Message);
            }
        }
        /// <summary>
        /// Adds IOControl when the reply lists at least one IO control item.
        /// </summary>
        private static void AdvancedDeviceSettingsMenuUpdateProductivity_GetIOControlStatus()
        {
            if (IsAdvancedDeviceSettingsMenuHasValue())
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Info("AdvancedDeviceSettingsMenuUpdateProductivity_GetIOControlStatus -> AdvancedDeviceSettings Menu already has value, skip this calling!");
                return;
            }
            try
            {
                Request request = new Request()
                {
                    Contract = "Bios.Assistant",
                    Command = "Get-IOControl",
                    Payload = ""
                };
                string responseStr = _rpcClient.MakeRequest(request.ToJson(), null, null);
                LogUtil.Logger.Info("AdvancedDeviceSettingsMenuUpdateProductivity_GetIOControlStatus Response for [" + request.Contract + "]: [" + request.Command + "]"
                         + Environment.NewLine + "request:" + Environment.NewLine + request.Payload
                         + "response:" + Environment.NewLine + responseStr + Environment.NewLine);
                if (responseStr != null)
                {
                    int errorcode = Response.FromJson(responseStr).ErrorCode;
                    //check service RPC is available or not
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateMenuCancelLabel(errorcode);
                    }
                    else
                    {
                        LogUtil.Logger.Info("AdvancedDeviceSettingsMenuUpdateProductivity_GetIOControlStatus -> SelveZo being called!");
                        string payload = Response.FromJson(responseStr).Payload;
                        if (payload != null)
                        {
                            var response = JsonConvert.DeserializeObject<SelveZo.PayloadTypes.IOControlResponse>(payload);
                            if (response != null)
                            {                                
                                // The ?. turns a null IOControlItems into a null length, which
                                // compares as false and logs no items, just like an empty array.
                                if (response.IOControlItems?.Length > 0)
                                {
                                    LogUtil.Logger.Info($"Has IOControl items: count = {response.IOControlItems?.Length}");
                                    menuList[MenuPage.AdvancedSettings].Add("IOControl");
                                }
                                else
                                {
                                    LogUtil.Logger.Info($"No IOControl items");
                                }                               
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("AdvancedDeviceSettingsMenuUpdateProductivity_GetIOControlStatus Exception: " + e.Message);
            }
        }
        #endregion menu:AdvancedSettings
    }
}
