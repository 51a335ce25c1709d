/*
 * Reads a set of device settings (earphone state, standby and power options, keyboard hotkeys,
 * battery gauge and widget, Wi-Fi security, battery charge modes) and records each as a readable
 * label in the shared _settingsDictionary under a dotted "Features..." key. Most methods send a
 * Request through _rpcClient, log the raw exchange, parse the Response envelope, and stop early
 * with UpdateCancelLabel when IsServiceRPCNotAavailable reports the error code. Only then do they
 * deserialize the payload and turn raw values into labels. ThinkPowerPerformance uses native RPC
 * clients instead, and EvritraBatteryGauge reads the registry. Each method catches and logs its
 * own exceptions, so a failure ends only that method and keeps any entries it had already added.
 */
namespace DeviceSettingsHeartbeatAddin
{
    using Evritra.Modern.Contracts.Battery.Common;
    using Evritra.Modern.Contracts.SystemManagement.BatteryManagement;
    using Evritra.Modern.Contracts.WiFiSecurity;
    using Evritra.VantageService.Utilities;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Windows.Data.Json;

    public partial class HeartBeatMetrics
    {
        #region ToAddItem

        /// <summary>
        /// Queries the "Vantage.SmartEngine.EarphoneTWS" contract with GetStatus and records
        /// earphone battery levels and three on/off options. It records them only when the
        /// payload's show_tws field equals TWSShowType.ShowExCept.
        /// </summary>
        private static void SmartEngineEarphoneTWS()
        {
            try
            {
                var request = new Request
                {
                    Contract = "Vantage.SmartEngine.EarphoneTWS",
                    Command = "GetStatus",
                    Payload = string.Empty
                };

                var result = _rpcClient.MakeRequest(
                    request.ToJson(),
                    null,
                    null);

                // The request payload and the raw response are logged before any parsing, so the
                // response text stays in the log even when parsing later throws.
                LogUtil.Logger.Info($"Response for [{request.Contract}]: [{request.Command}]" + Environment.NewLine +
                                                    $"request:" + Environment.NewLine + request.Payload +
                                                    $"response:" + Environment.NewLine + result + Environment.NewLine);
                // A null result adds no entries and does not call UpdateCancelLabel.
                if (result != null)
                {
                    var responseModel = Serialization<Response>.FromJson(result);
                    var errorCode = responseModel.ErrorCode;

                    // When IsServiceRPCNotAavailable reports the error code, UpdateCancelLabel
                    // gets the code and this method's name, and nothing is added.
                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode, nameof(SmartEngineEarphoneTWS));
                        return;
                    }

                    var resultPayload = Serialization<Response>.FromJson(result).Payload;
                    if (resultPayload != null)
                    {
                        // JsonObject.GetNamedNumber throws when a field is missing or is not a
                        // number. All six fields are read before the first Add, so such a payload
                        // adds none of these entries; the catch below logs it.
                        var powerStatus = JsonObject.Parse(resultPayload);
                        int showTws = (int)powerStatus.GetNamedNumber("show_tws");
                        // Any other show_tws value leaves the dictionary unchanged for this
                        // feature.
                        if (showTws == (int)TWSShowType.ShowExCept)
                        {
                            // The casts from double truncate. For example, battery_left 85.0
                            // becomes 85 and is stored as the string "85".
                            int BatteryLeft = (int)powerStatus.GetNamedNumber("battery_left");
                            int BatteryRight = (int)powerStatus.GetNamedNumber("battery_right");
                            int BatteryCase = (int)powerStatus.GetNamedNumber("battery_case");
                            int LowBatteryPopup = (int)powerStatus.GetNamedNumber("low_battery_popup");
                            int AnswerHangup = (int)powerStatus.GetNamedNumber("answer_hangup");
                            int _Switch = (int)powerStatus.GetNamedNumber("switch");

                            _settingsDictionary.Add("Features.HardwareSettings.Audio.EarphoneTWS.BatteryLeft", BatteryLeft.ToString());
                            _settingsDictionary.Add("Features.HardwareSettings.Audio.EarphoneTWS.BatteryRight", BatteryRight.ToString());
                            _settingsDictionary.Add("Features.HardwareSettings.Audio.EarphoneTWS.BatteryCase", BatteryCase.ToString());
                            // Each of the three options is tri-state. IndicatorNone adds no entry,
                            // IndicatorShow adds "On", and any other value adds "Off". For
                            // example, answer_hangup equal to IndicatorShow stores AnswerHangup =
                            // "On".
                            if (LowBatteryPopup != (int)TWSIndicatorType.IndicatorNone)
                            {
                                _settingsDictionary.Add("Features.HardwareSettings.Audio.EarphoneTWS.LowBatteryPopup", LowBatteryPopup == (int)TWSIndicatorType.IndicatorShow ? "On" : "Off");
                            }

                            if (AnswerHangup != (int)TWSIndicatorType.IndicatorNone)
                            {
                                _settingsDictionary.Add("Features.HardwareSettings.Audio.EarphoneTWS.AnswerHangup", AnswerHangup == (int)TWSIndicatorType.IndicatorShow ? "On" : "Off");
                            }

                            if (_Switch != (int)TWSIndicatorType.IndicatorNone)
                            {
                                _settingsDictionary.Add("Features.HardwareSettings.Audio.EarphoneTWS.SwitchDevice", _Switch == (int)TWSIndicatorType.IndicatorShow ? "On" : "Off");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only the exception message is logged. Battery entries added before the failure
                // stay in the dictionary.
                LogUtil.Logger.Info($"SmartEngineEarphoneTWS Exception: {e.Message}");
            }
        }


        /// <summary>
        /// Reads Smart Standby settings through SmartStandbyClient, then Easy Resume, Intelligent
        /// Cooling and Always On USB through ThinkPowerClient. The two clients are handled one
        /// after the other in the same try, so an exception in the first block skips the second.
        /// </summary>
        private static void ThinkPowerPerformance()
        {
            // state is reused as the output of several getters below. Each use overwrites it
            // before it is read.
            bool state = false;

            try
            {
                SmartStandbyClient.RpcClient smartStandbyClient = new SmartStandbyClient.RpcClient();
                // Initialization returning 0 lets the Smart Standby values be read. Any other
                // result skips only this block, and the ThinkPower block still runs.
                if (smartStandbyClient.SmartStandbyClientInitialize() == 0)
                {
                    bool isEnabled;
                    smartStandbyClient.ClientGetSmartStandbyEnabled(out isEnabled);
                    _settingsDictionary.Add("Features.HardwareSettings.Power.SmartStandby.EnableToggleButton", isEnabled ? "On" : "Off");

                    bool isAuto;
                    smartStandbyClient.ClientIsAutonomic(out isAuto);
                    _settingsDictionary.Add("Features.HardwareSettings.Power.SmartStandby.IsAutonomic", isAuto ? "Auto" : "Manual");
                    string activeStartEndTime;
                    smartStandbyClient.ClientGetActiveStartEnd(out activeStartEndTime);
                    _settingsDictionary.Add("Features.HardwareSettings.Power.SmartStandby.ActiveStartEndTimePicker", activeStartEndTime);
                    int daysOfWeekOff;
                    string dayType = string.Empty;
                    // Index i of this list is matched against bit i+1 of daysOfWeekOff. Bit 0 is
                    // never tested in the loop.
                    List<string> dayStrLst = new List<string>() { "sun", "mon", "tue", "wed", "thurs", "fri", "sat" };
                    smartStandbyClient.ClientGetDaysOfWeekOff(out daysOfWeekOff);
                    // The value 1 is handled as a fixed shortcut that produces the five names from
                    // mon to fri, without the bit loop.
                    if (daysOfWeekOff == 1)
                    {
                        dayType = "mon,tue,wed,thurs,fri";
                    }
                    else
                    {
                        for (int i = 0; i < 7; ++i)
                        {
                            // The shift binds after the addition, so bit i+1 is tested, and a day
                            // is listed when its bit is clear. For example, 130 has bits 1 and 7
                            // set, so sun and sat are left out and the result is
                            // "mon,tue,wed,thurs,fri". A value of 0 lists all seven names.
                            if (((daysOfWeekOff >> i + 1) & 1) != 1)
                            {
                                if (dayType != string.Empty)
                                {
                                    dayType += ",";
                                }

                                dayType += dayStrLst[i];
                            }
                        }
                    }

                    _settingsDictionary.Add("Features.HardwareSettings.Power.SmartStandby.DaysofWeekOffSetButton", dayType);
                }

                // Initialization returning 0 is the condition for reading any ThinkPower value.
                // Otherwise no Easy Resume, cooling or USB entries are added.
                ThinkPowerClient.RpcClient thinkPowerClient = new ThinkPowerClient.RpcClient();
                if (thinkPowerClient.ClientInitialize() == 0)
                {
                    bool IsCapable;
                    thinkPowerClient.ClientIsEasyResumeCapable(out IsCapable);
                    // IsCapable is reused for every capability check in this block, so each check
                    // overwrites the previous answer.
                    if (IsCapable)
                    {
                        thinkPowerClient.ClientGetEasyResumeEnabled(out state);
                        _settingsDictionary.Add("Features.HardwareSettings.Power.EasyResume.EnableToggleButton", state ? "On" : "Off");
                        int time;
                        thinkPowerClient.ClientGetEasyResumeLockTimeout(out time);
                        // This is the fallback label for timeouts outside the cases below. For
                        // example, 45 yields "Unknown value: 45".
                        string currentLockOption = "Unknown value: " + time.ToString();
                        switch (time)
                        {
                            case 0:
                                currentLockOption = "Immediately";
                                break;
                            case 30:
                                currentLockOption = "30 seconds";
                                break;
                            case 60:
                                currentLockOption = "1 minute";
                                break;
                            case 120:
                                currentLockOption = "2 minutes";
                                break;
                            case 300:
                                currentLockOption = "5 minutes";
                                break;
                            case 600:
                                currentLockOption = "10 minutes";
                                break;
                            // ushort.MaxValue is 65535. That timeout is reported as "Never".
                            case ushort.MaxValue:
                                currentLockOption = "Never";
                                break;
                            default:
                                break;
                        }
                        _settingsDictionary.Add("Features.HardwareSettings.Power.EasyResume.LockTimeoutComboBox", currentLockOption);
                    }

                    // IsCapable is passed by ref here, so the value left by the Easy Resume check
                    // goes in and the call's answer replaces it.
                    thinkPowerClient.ClientIsIntelligentCoolingCapable(ref IsCapable);
                    if (IsCapable)
                    {
                        thinkPowerClient.ClientGetIntelligentCooling(ref state);
                        _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentCooling.EnableToggleButton", state ? "Enable" : "Disable");
                        thinkPowerClient.ClientIsIntelligentCoolingAutoModeSupport(ref IsCapable);
                        if (IsCapable)
                        {
                            // The auto-detect entry is added only when auto mode is reported as
                            // supported, and it reuses state after the cooling toggle was read
                            // into it.
                            thinkPowerClient.ClientGetIntelligentCoolingAutoMode(ref state);
                            _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentCooling.AutoDetectToggleButton", state ? "Enable" : "Disable");
                        }
                        int coolingType;
                        thinkPowerClient.ClientIntelligentCoolingType(out coolingType);
                        // The cooling type is stored as its raw integer text, with no label
                        // mapping.
                        _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentCooling.OptimizeMode", coolingType.ToString());
                    }

                    thinkPowerClient.ClientIsAlwaysOnUsbCapable(out IsCapable);
                    if (IsCapable)
                    {
                        int value;
                        thinkPowerClient.ClientGetAlwaysOnUSBValue(out value);
                        // 1 maps to "OnOrSleepOnly", 0 to "Disabled", and any other value to
                        // "Enabled". This entry goes through AddItemForVanNBaiying rather than a
                        // direct Add.
                        AddItemForVanNBaiying("Features.HardwareSettings.Power.AlwaysOnUSB.Mode", value == 1 ? "OnOrSleepOnly" : (value == 0 ? "Disabled" : "Enabled"));
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info($"ThinkPowerPerformance Exception: {e.Message}");
            }
        }

        /// <summary>
        /// Asks the DeviceInfoHotKey contract for its capability. It records whether the call
        /// succeeded and, when present, the returned payload as the version.
        /// </summary>
        private static void IdeaDeviceInfoHotKey()
        {
            try
            {
                var request = new Request
                {
                    Contract = "SystemUtilities.IdeaKBDManager.DeviceInfoHotKey",
                    Command = "GetCapability"
                };

                var result = _rpcClient.MakeRequest(
                    request.ToJson(),
                    null,
                    null);

                LogUtil.Logger.Info($"Response for [{request.Contract}]: [{request.Command}]" + Environment.NewLine +
                    $"request:" + Environment.NewLine + request.Payload +
                    $"response:" + Environment.NewLine + result + Environment.NewLine);
                if (result != null)
                {
                    var responseModel = Serialization<Response>.FromJson(result);
                    var errorCode = responseModel.ErrorCode;

                    // Capability is recorded before the availability check, so it is present even
                    // on the early return. Only error code 0 gives "yes".
                    _settingsDictionary.Add("Features.HardwareSettings.IdeaKBDManager.DeviceInfoHotKey.Capability", errorCode == 0 ? "yes" : "no");

                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode, nameof(IdeaDeviceInfoHotKey));
                        return;
                    }
                    var resultPayload = Serialization<Response>.FromJson(result).Payload;
                    // The payload is stored as-is under Version, and only when it is neither null
                    // nor empty.
                    if (!string.IsNullOrEmpty(resultPayload)) {
                        _settingsDictionary.Add($"Features.HardwareSettings.IdeaKBDManager.DeviceInfoHotKey.Version", resultPayload);
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info($"IdeaDeviceInfoHotKey Exception: {e.Message}");
            }
        }

        /// <summary>
        /// Reads the user-defined key configuration and records the action type of its first
        /// setting group as a DefaultUDK label.
        /// </summary>
        private static void IdeaUserDefinedKey()
        {
            try
            {
                var request = new Request
                {
                    Contract = "SystemUtilities.IdeaKBDManager.UserDefinedKey",
                    Command = "Get-UserDefinedKey",
                };

                var result = _rpcClient.MakeRequest(
                    request.ToJson(),
                    null,
                    null);

                LogUtil.Logger.Info($"Response for [{request.Contract}]: [{request.Command}]" + Environment.NewLine +
                                                    $"request:" + Environment.NewLine + request.Payload +
                                                    $"response:" + Environment.NewLine + result + Environment.NewLine);
                if (result != null)
                {
                    var responseModel = Serialization<Response>.FromJson(result);
                    var errorCode = responseModel.ErrorCode;

                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode, nameof(IdeaUserDefinedKey));
                        return;
                    }

                    var resultPayload = Serialization<Response>.FromJson(result).Payload;
                    if (resultPayload != null)
                    {
                        var userDefinedKeyResponse = JsonConvert.DeserializeObject<HeartbeatMetrics.Model.IdeaKBDManager.UserDefinedKeyResponse>(resultPayload);
                        // The entry is added only when support is the string "1" and there is at
                        // least one setting group with at least one setting. Otherwise the payload
                        // is ignored.
                        if (userDefinedKeyResponse != null
                            && userDefinedKeyResponse.Support == "1"
                            && userDefinedKeyResponse.SettingList.Count > 0
                            && userDefinedKeyResponse.SettingList[0].Settings.Count > 0)
                        {
                            // Only the first setting group is searched, for the key
                            // UserDefinedKeyActionType.
                            var setting = userDefinedKeyResponse.SettingList[0].Settings.Find(i => i.Key == "UserDefinedKeyActionType");
                            var defaultUDK = string.Empty;
                            // Action types "0" to "3" map to the UserDefinedKeyConstants values.
                            // Any other value leaves defaultUDK empty, and the empty string is
                            // still added below.
                            switch (setting.Value)
                            {
                                case "0":
                                    defaultUDK = HeartbeatMetrics.Model.IdeaKBDManager.UserDefinedKeyConstants.UDKApplicationFileName;
                                    break;
                                case "1":
                                    defaultUDK = HeartbeatMetrics.Model.IdeaKBDManager.UserDefinedKeyConstants.UDKWebURL;
                                    break;
                                case "2":
                                    defaultUDK = HeartbeatMetrics.Model.IdeaKBDManager.UserDefinedKeyConstants.UDKKeySequence;
                                    break;
                                case "3":
                                    defaultUDK = HeartbeatMetrics.Model.IdeaKBDManager.UserDefinedKeyConstants.UDKText;
                                    break;
                                default:
                                    break;
                            }
                            _settingsDictionary.Add($"Features.HardwareSettings.Input.KeyboardUserDefinedKey.DefaultUDK", defaultUDK);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info($"IdeaUserDefinedKey Exception: {e.Message}");
            }
        }

        /// <summary>
        /// Reads the battery gauge's taskbar settings from the current user's registry instead of
        /// over RPC.
        /// </summary>
        private static void EvritraBatteryGauge()
        {
            try
            {
                // When the key does not exist, OpenSubKey returns null and no gauge entries are
                // added.
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\\\Evritra\\\\BatteryGauge"))
                {
                    if (key != null)
                    {
                        string value;
                        // A missing ShowInTaskbar value defaults to 0 and reads as "Off". Only 1
                        // gives "On".
                        int iKeyVal = (int)key.GetValue("ShowInTaskbar", 0);
                        value = (iKeyVal == 1 ? "On" : "Off");
                        _settingsDictionary.Add("Features.HardwareSettings.Widgets.EvritraBatteryGauge.EnableToggleButton", value);

                        // ShowShareIcon is looked at only when the gauge is shown in the taskbar.
                        if (value == "On")
                        {
                            // The default of -1 stands for an absent value. In that case only the
                            // EnableToggleButton entry is kept and the method returns early.
                            iKeyVal = (int)key.GetValue("ShowShareIcon", -1); // -1 default value means no need share icon on taskbar
                            if (iKeyVal == -1)
                            {
                                LogUtil.Logger.Info("it should be win10, no need share icon data");
                                // The key is closed explicitly before returning, and the using
                                // block disposes it as well.
                                key.Close();
                                return;
                            }
                            value = (iKeyVal == 1 ? "On" : "Off");
                            _settingsDictionary.Add("Features.HardwareSettings.Widgets.EvritraBatteryGauge.ShowShareIcon", value);
                        }
                        key.Close();
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info($"EvritraBatteryGauge Exception: {e.Message}");
            }
        }

        /// <summary>
        /// Asks the BatteryWidget contract for the widget host status and records whether it is
        /// running as "On" or "Off".
        /// </summary>
        private static void EvritraBatteryWidget()
        {
            try
            {
                var request = new Request
                {
                    Contract = "BatteryWidget",
                    Command = "Get-BatteryWidgetStatus"
                };

                var result = _rpcClient.MakeRequest(
                    request.ToJson(),
                    null,
                    null);

                LogUtil.Logger.Info($"Response for [{request.Contract}]: [{request.Command}]" + Environment.NewLine +
                                                    $"request:" + Environment.NewLine + request.Payload +
                                                    $"response:" + Environment.NewLine + result + Environment.NewLine);
                if (result != null)
                {
                    var responseModel = Serialization<Response>.FromJson(result);
                    var errorCode = responseModel.ErrorCode;

                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode, nameof(EvritraBatteryWidget));
                        return;
                    }

                    var resultPayload = Serialization<Response>.FromJson(result).Payload;
                    if (resultPayload != null)
                    {
                        // IsRunning is treated as text and compared with "true" through
                        // EqualOrdinalIgnoreCase. For example, "True" gives "On", and anything
                        // else, including "false", gives "Off".
                        var status = JsonConvert.DeserializeObject<BatteryWidgetHostStatusResponse>(resultPayload).IsRunning;

                        var value = (EqualOrdinalIgnoreCase(status, "true") ? "On" : "Off");
                        _settingsDictionary.Add("Features.HardwareSettings.Widgets.BatteryWidget.EnableToggleButton", value);
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info($"EvritraBatteryWidget Exception: {e.Message}");
            }
        }

        /// <summary>
        /// Asks the Wi-Fi security contract for its state, with a single AppPfn setting in the
        /// payload, and reduces the reply to "Enabled" or "Disabled".
        /// </summary>
        private static void WifiSecurity()
        {
            try
            {
                var request = new Request
                {
                    Contract = ContractConstants.Get.ContractName,
                    Command = ContractConstants.Get.CommandNameGetState,
                    Payload = "{\"SettingList\":[{\"key\":\"AppPfn\",\"value\":\"E046963F.EvritraCompanion_k1h2ywk1493x8\"}]}",
                };

                var result = _rpcClient.MakeRequest(
                    request.ToJson(),
                    null,
                    null);

                LogUtil.Logger.Info($"Response for [{request.Contract}]: [{request.Command}]" + Environment.NewLine +
                                                    $"request:" + Environment.NewLine + request.Payload +
                                                    $"response:" + Environment.NewLine + result + Environment.NewLine);
                if (result != null)
                {
                    var responseModel = Serialization<Response>.FromJson(result);
                    var errorCode = responseModel.ErrorCode;

                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode, nameof(WifiSecurity));
                        return;
                    }

                    var resultPayload = Serialization<Response>.FromJson(result).Payload;
                    if (resultPayload != null)
                    {
                        var wifiSecurityStateResponse = JsonConvert.DeserializeObject<WiFiSecurityStateResponse>(resultPayload);
                        var value = "Disabled";
                        // "Enabled" requires all four flags (user preference, enabled, supported
                        // and system policy) to be true at once. If any one is not, the result
                        // stays "Disabled".
                        if (wifiSecurityStateResponse.State.UserPreference == true &&
                            wifiSecurityStateResponse.State.IsEnabled == true &&
                            wifiSecurityStateResponse.State.IsSupported == true &&
                            wifiSecurityStateResponse.State.SystemPolicy == true)
                        {
                            value = "Enabled";
                        }
                        _settingsDictionary.Add($"Features.WifiSecurity.EnableWifiSecurity", value);
                        // This success line is logged only after the entry has been added.
                        LogUtil.Logger.Info($"Wifi Security: Deserialize success");
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info($"WifiSecurity Exception: {e.Message}");
            }
        }

        /// <summary>
        /// Reads the battery charge mode and the list of supported modes. From them it derives an
        /// Express Charge state and a Conservation Mode state, adding only the ones the device
        /// supports.
        /// </summary>
        private static void IdeaConservationModeNExpressCharge()
        {
            try
            {
                var request = new Request
                {
                    Contract = "SystemManagement.BatteryMgmt",
                    Command = "Get-BatteryChargeMode",
                    Payload = ""
                };

                var result = _rpcClient.MakeRequest(
                    request.ToJson(),
                    null,
                    null);

                LogUtil.Logger.Info($"Response for [{request.Contract}]: [{request.Command}]" + Environment.NewLine +
                                                    $"request:" + Environment.NewLine + request.Payload +
                                                    $"response:" + Environment.NewLine + result + Environment.NewLine);
                if (result != null)
                {
                    var responseModel = Serialization<Response>.FromJson(result);
                    var errorCode = responseModel.ErrorCode;

                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode, nameof(IdeaConservationModeNExpressCharge));
                        return;
                    }

                    var resultPayload = Serialization<Response>.FromJson(result).Payload;
                    if (resultPayload != null)
                    {
                        var batteryMgmtResponse = JsonConvert.DeserializeObject<BatteryMgmtResponse>(resultPayload);
                        if (batteryMgmtResponse != null && batteryMgmtResponse.SettingList != null)
                        {
                            // Both settings are looked up by exact key in the same list, and
                            // FirstOrDefault takes the first match when a key repeats.
                            var supportedBatteryChargeModeSetting = batteryMgmtResponse.SettingList.FirstOrDefault(o => o.Key == "Supported-BatteryChargeMode");
                            if (supportedBatteryChargeModeSetting != null)
                            {
                                bool isSupportStorage = false;
                                bool isSupportQuick = false;
                                // The supported list is split on commas and each part is compared
                                // with the Storage and Quick enum names through
                                // EqualCultureIgnoreCase. For example, "Normal,Storage,Quick" sets
                                // both flags, and "Normal,Quick" sets only isSupportQuick.
                                var supportModes = supportedBatteryChargeModeSetting.Value.Split(',');
                                if (supportModes.Any(o => EqualCultureIgnoreCase(o, Evritra.Modern.Contracts.SystemManagement.BatteryManagement.BatteryChargeMode.Storage.ToString())))
                                {
                                    isSupportStorage = true;
                                }

                                if (supportModes.Any(o => EqualCultureIgnoreCase(o, Evritra.Modern.Contracts.SystemManagement.BatteryManagement.BatteryChargeMode.Quick.ToString())))
                                {
                                    isSupportQuick = true;
                                }

                                var batteryChargeModeSetting = batteryMgmtResponse.SettingList.FirstOrDefault(o => o.Key == "BatteryChargeMode");
                                if (batteryChargeModeSetting != null)
                                {
                                    Evritra.Modern.Contracts.SystemManagement.BatteryManagement.BatteryChargeMode currentMode = Evritra.Modern.Contracts.SystemManagement.BatteryManagement.BatteryChargeMode.Normal;
                                    // Enum.TryParse matches names case-sensitively by default and
                                    // also accepts numeric strings. When parsing fails, neither
                                    // entry is added.
                                    if (Enum.TryParse(batteryChargeModeSetting.Value, out currentMode))
                                    {
                                        string stateExpressCharge = string.Empty;
                                        string stateConseration = string.Empty;
                                        // Express Charge is "Started" only in Quick mode and
                                        // "Stopped" in Normal or Storage. Conservation is "On"
                                        // only in Storage mode and "Off" otherwise. For example,
                                        // mode Storage with only Quick supported yields just
                                        // ExpressCharge "Stopped".
                                        switch (currentMode)
                                        {
                                            case Evritra.Modern.Contracts.SystemManagement.BatteryManagement.BatteryChargeMode.Normal:
                                                if (isSupportQuick)
                                                {
                                                    stateExpressCharge = "Stopped";
                                                }

                                                if (isSupportStorage)
                                                {
                                                    stateConseration = "Off";
                                                }

                                                break;
                                            case Evritra.Modern.Contracts.SystemManagement.BatteryManagement.BatteryChargeMode.Quick:
                                                if (isSupportQuick)
                                                {
                                                    stateExpressCharge = "Started";
                                                }

                                                if (isSupportStorage)
                                                {
                                                    stateConseration = "Off";
                                                }

                                                break;
                                            case Evritra.Modern.Contracts.SystemManagement.BatteryManagement.BatteryChargeMode.Storage:
                                                if (isSupportStorage)
                                                {
                                                    stateConseration = "On";
                                                }

                                                if (isSupportQuick)
                                                {
                                                    stateExpressCharge = "Stopped";
                                                }

                                                break;
                                            default:
                                                break;
                                        }

                                        // An empty state means the matching mode is unsupported or
                                        // the current mode fell to the default case, so no entry
                                        // is written.
                                        if (stateExpressCharge != string.Empty)
                                        {
                                            AddItemForVanNBaiying("Features.HardwareSettings.Power.ExpressCharge.StartButton", stateExpressCharge);
                                        }

                                        // show the one that support in settingList
                                        if (stateConseration != string.Empty)
                                        {
                                            AddItemForVanNBaiying("Features.HardwareSettings.Power.ConservationMode.EnableToggleButton", stateConseration);
                                        }
                                    }
                                }
                            }

                            // This success line is logged whenever SettingList is present, even if
                            // neither entry was added.
                            LogUtil.Logger.Info($"BatteryChargeMode: Deserialize success");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info($"IdeaConservationModeNExpressCharge Exception: {e.Message}");
            }
        }

        /// <summary>
        /// Reads the battery temporary mode from the BatteryMgmt contract and records it as a short
        /// label.
        /// </summary>
        private static void BatteryTemporaryMode()
        {
            try
            {
                var request = new Request
                {
                    Contract = "SystemManagement.BatteryMgmt",
                    Command = "Get-BatteryTemporaryMode",
                    Payload = ""
                };

                var result = _rpcClient.MakeRequest(
                    request.ToJson(),
                    null,
                    null);

                LogUtil.Logger.Info($"Response for [{request.Contract}]: [{request.Command}]" + Environment.NewLine +
                                                    $"request:" + Environment.NewLine + request.Payload +
                                                    $"response:" + Environment.NewLine + result + Environment.NewLine);
                if (result != null)
                {
                    var responseModel = Serialization<Response>.FromJson(result);
                    var errorCode = responseModel.ErrorCode;

                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode, nameof(BatteryTemporaryMode));
                        return;
                    }

                    var resultPayload = Serialization<Response>.FromJson(result).Payload;
                    if (resultPayload != null)
                    {
                        var batteryMgmtResponse = JsonConvert.DeserializeObject<BatteryMgmtResponse>(resultPayload);
                        if (batteryMgmtResponse?.SettingList != null)
                        {
                            var batteryTemporaryModeSetting = batteryMgmtResponse.SettingList.FirstOrDefault(o => o.Key == "BatteryTemporaryMode");
                            if (batteryTemporaryModeSetting != null)
                            {
                                // None is only the starting value. After a successful TryParse,
                                // type holds the parsed value.
                                BatteryTemporaryModeType type = BatteryTemporaryModeType.None;
                                if (Enum.TryParse(batteryTemporaryModeSetting.Value, out type))
                                {
                                    string currentMode = string.Empty;
                                    // Permanent maps to "Permanent", PlugIn to "PI" and
                                    // DynamicLifeSpan to "DLS". None or any other value leaves the
                                    // label empty.
                                    switch (type)
                                    {
                                        case BatteryTemporaryModeType.Permanent:
                                            currentMode = "Permanent";
                                            break;
                                        case BatteryTemporaryModeType.PlugIn:
                                            currentMode = "PI";
                                            break;
                                        case BatteryTemporaryModeType.DynamicLifeSpan:
                                            currentMode = "DLS";
                                            break;
                                        default:
                                            break;
                                    }

                                    // An empty label adds no CurrentMode entry.
                                    if (currentMode != string.Empty)
                                    {
                                        _settingsDictionary.Add($"Features.HardwareSettings.Power.BatteryTemporaryMode.CurrentMode", currentMode);
                                    }
                                }

                                // This line is logged whenever the setting exists, whether or not
                                // its value parsed.
                                LogUtil.Logger.Info($"BatteryTempModeSetting: Deserialize success");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info($"BatteryTemporaryMode Exception: {e.Message}");
            }
        }

        #endregion

    }
}
