/*
 * Collects device feature settings for a heartbeat report by sending one RPC request per feature
 * through the shared _rpcClient, and supplies the small conversion helpers the rest of the partial
 * class uses. Each collector builds a Request from a contract and a command, logs the raw reply,
 * and stops early when the reply's error code is reported as unavailable. Otherwise it
 * deserializes the payload and records On/Off style strings under dotted feature keys, either
 * through AddItemForVanNBaiying or directly in _settingsDictionary. Each collector catches and
 * logs its own exceptions, so a failure ends only that collector. GetCapabilityMetrics instead
 * merges capability lists from several sources and passes them to the event logger in one call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using HeartbeatMetrics.Model.HotkeyOSD;
using HeartbeatMetrics.Model.SmartGesture;
using Evritra.Modern.Contracts.BatteryManagement;
using Evritra.Modern.Contracts.OLED;
using Evritra.Modern.Plugins.Core.PointingDeviceContracts;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.DeviceInformation;
using Evritra.VantageService.Utilities.DeviceInformation.OS;
using Evritra.VantageService.Utilities.LogUtil;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SmartSenseHsaRpcClient;
namespace DeviceSettingsHeartbeatAddin
{
    public partial class HeartBeatMetrics
    {
        /// <summary>
        /// Reads the super resolution capability list and records the current mode only when the
        /// device reports support for it.
        /// </summary>
        private static void SuperResolution()
        {
            try
            {
                // The payload is empty because Get-Capability needs no arguments; only the
                // contract and command select the data.
                Request request = new Request()
                {
                    Contract = "SystemManagement.SuperResolution",
                    Command = "Get-Capability",
                    Payload = ""
                };
                // Starts as unsupported, so a reply without a "Supported" entry records nothing.
                bool SuperResolutionSupported = false;
                // A null reply is skipped silently, and nothing is recorded for this feature.
                string response = _rpcClient.MakeRequest(request.ToJson());
                if (response != null)
                {
                    int ErrorCode = Serialization<Response>.FromJson(response).ErrorCode;
                    // When the error code is reported as unavailable, the code and feature name go
                    // to UpdateCancelLabel and nothing is recorded.
                    if (IsServiceRPCNotAavailable(ErrorCode))
                    {
                        UpdateCancelLabel(ErrorCode, "SuperResolution");
                        return;
                    }

                    // The reply JSON is parsed a second time here to read the payload that wraps
                    // the feature data.
                    string payload = Serialization<Response>.FromJson(response).Payload;
                    if (payload != null)
                    {
                        List<SRSetting> SettingListItem = Serialization<SRSettingList>.FromJson(payload).SettingListItem;

                        // The list is walked in order, so "Supported" must appear before
                        // "CurrentMode". If the mode entry comes first, it is checked while the
                        // flag is still false and is skipped.
                        for (int i = 0; i < SettingListItem.Count; i++)
                        {
                            if (SettingListItem[i].Key == "Supported")
                            {
                                // Only the exact value 1 counts as supported. For example, "0" or
                                // "2" leave the flag false.
                                SuperResolutionSupported = Convert.ToInt32(SettingListItem[i].Value) == 1 ? true : false;
                            }
                            if (SettingListItem[i].Key == "CurrentMode")
                            {
                                if (SuperResolutionSupported)
                                {
                                    // Mode 1 gives "On" and mode 0 gives "Off". Any other mode
                                    // also gives "Off", because GetIntValueState defaults to that.
                                    string sValue = GetIntValueState(Convert.ToInt32(SettingListItem[i].Value), "On", "Off");
                                    AddItemForVanNBaiying("Features.HardwareSettings.SmartSettings.IntelligentMedia.SuperResolution", sValue);
                                }
                            }
                        }
                        LogUtil.Logger.Info("SR: metrics collect success");
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("SuperResolution Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Records the on-screen display status for Caps Lock and Num Lock from the keyboard
        /// manager service.
        /// </summary>
        private static void IdeaOsdIntegration()
        {
            try
            {
                Request request = new Request()
                {
                    Contract = "SystemUtilities.IdeaKBDManager.HotkeyOSD",
                    Command = "Get-CapsNumLkOSDStatus",
                    Payload = ""
                };

                var response = _rpcClient.MakeRequest(request.ToJson());
                // Logs the contract, the command, the (empty) request payload and the raw reply
                // before any parsing, so a reply that later fails to deserialize can still be seen
                // in the log.
                LogUtil.Logger.Info("Response for [" + request.Contract + "]: [" + request.Command + "]" + Environment.NewLine +
                                     "request:" + Environment.NewLine + request.Payload + "response:" + Environment.NewLine +
                                     response + Environment.NewLine);
                if (response != null)
                {
                    int ErrorCode = Serialization<Response>.FromJson(response).ErrorCode;
                    if (IsServiceRPCNotAavailable(ErrorCode))
                    {
                        UpdateCancelLabel(ErrorCode, "IdeaOsdIntegration");
                        return;
                    }

                    string payload = Serialization<Response>.FromJson(response).Payload;
                    if (payload != null)
                    {
                        var data = Newtonsoft.Json.JsonConvert.DeserializeObject<OSDStatusResponse>(payload);
                        // A payload that deserializes to null or has no OSD list records nothing
                        // and logs no success.
                        if (data != null && data.OSDList != null)
                        {
                            foreach (OSDItem item in data.OSDList)
                            {
                                // Unsupported indicators are skipped, so their keys are absent
                                // rather than set to "Off".
                                if (item.Status == OSDStatusType.NotSupported)
                                {
                                    continue;
                                }

                                string sValue;
                                if (item.Status == OSDStatusType.On)
                                {
                                    sValue = "On";
                                }
                                else if (item.Status == OSDStatusType.Off)
                                {
                                    sValue = "Off";
                                }
                                else
                                {
                                    // Statuses other than On, Off and NotSupported are also
                                    // skipped, so only a definite state is recorded.
                                    continue;
                                }

                                // Only the CapsLk and NumLk types have keys; other OSD types fall
                                // through the switch without recording anything.
                                switch (item.Type)
                                {
                                    case OSDType.CapsLk:
                                        // This writes straight into _settingsDictionary instead of
                                        // going through AddItemForVanNBaiying as the super
                                        // resolution collector does.
                                        _settingsDictionary.Add("Features.HardwareSettings.Input.CapsLkOSD.Status", sValue);
                                        break;
                                    case OSDType.NumLk:
                                        _settingsDictionary.Add("Features.HardwareSettings.Input.NumLkOSD.Status", sValue);
                                        break;
                                }
                            }

                            LogUtil.Logger.Info("CapsNumLk: Deserialize success");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("IdeaOsdIntegration Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Records whether battery night charge is on or off, as reported by the battery management
        /// service.
        /// </summary>
        private static void IdeaBatteryNightCharge()
        {
            try
            {
                Request request = new Request()
                {
                    Contract = "SystemManagement.BatteryMgmt",
                    Command = "Get-BatteryNightChargeMode",
                    Payload = ""
                };

                var response = _rpcClient.MakeRequest(request.ToJson());
                LogUtil.Logger.Info("Response for [" + request.Contract + "]: [" + request.Command + "]" + Environment.NewLine +
                                     "request:" + Environment.NewLine + request.Payload + "response:" + Environment.NewLine +
                                     response + Environment.NewLine);
                if (response != null)
                {
                    int ErrorCode = Serialization<Response>.FromJson(response).ErrorCode;
                    if (IsServiceRPCNotAavailable(ErrorCode))
                    {
                        UpdateCancelLabel(ErrorCode, "IdeaBatteryNightCharge");
                        return;
                    }

                    string payload = Serialization<Response>.FromJson(response).Payload;
                    if (payload != null)
                    {
                        BatteryMgmtResponse data = Newtonsoft.Json.JsonConvert.DeserializeObject<BatteryMgmtResponse>(payload);
                        // A null result, a missing mode or NotSupported all return before the
                        // success log line, so no key is written in these cases.
                        if (data == null || !data.BatteryNightChargeMode.HasValue || data.BatteryNightChargeMode == BatteryNightChargeModeType.NotSupported)
                            return;

                        // Mode values other than On and Off write nothing but still reach the
                        // success log below.
                        if (data.BatteryNightChargeMode == BatteryNightChargeModeType.On)
                        {
                            AddItemForVanNBaiying("Features.HardwareSettings.Power.BatteryNightCharge.CurrentMode", "On");
                        }
                        else if (data.BatteryNightChargeMode == BatteryNightChargeModeType.Off)
                        {
                            AddItemForVanNBaiying("Features.HardwareSettings.Power.BatteryNightCharge.CurrentMode", "Off");
                        }

                        LogUtil.Logger.Info("BatteryNightChargeMode: Deserialize success");
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("IdeaBatteryNightCharge Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Records touchpad, touchscreen and air gesture states from one settings list. Each state
        /// is recorded only when its paired "...Supported" entry equals 1.
        /// </summary>
        private static void IdeaSmartGesture()
        {
            try
            {
                Request request = new Request()
                {
                    Contract = "SystemManagement.SmartGesture",
                    Command = "Get-AllSettings",
                    Payload = ""
                };

                var response = _rpcClient.MakeRequest(request.ToJson());
                LogUtil.Logger.Info("Response for [" + request.Contract + "]: [" + request.Command + "]" + Environment.NewLine +
                                     "request:" + Environment.NewLine + request.Payload + "response:" + Environment.NewLine +
                                     response + Environment.NewLine);
                if (response != null)
                {
                    int ErrorCode = Serialization<Response>.FromJson(response).ErrorCode;
                    if (IsServiceRPCNotAavailable(ErrorCode))
                    {
                        UpdateCancelLabel(ErrorCode, "IdeaSmartGesture");
                        return;
                    }

                    string payload = Serialization<Response>.FromJson(response).Payload;
                    if (payload != null)
                    {
                        SGSettingsResponse data = Newtonsoft.Json.JsonConvert.DeserializeObject<SGSettingsResponse>(payload);
                        if (data != null && data.SettingList != null)
                        {
                            // All six values default to 0. A key missing from the reply therefore
                            // reads as unsupported or off.
                            var TouchpadSupported = 0;
                            var TouchscreenSupported = 0;
                            var AirGestureSupported = 0;
                            var Touchpad = 0;
                            var Touchscreen = 0;
                            var AirGesture = 0;
                            foreach (HeartbeatMetrics.Model.SmartGesture.Setting item in data.SettingList)
                            {
                                // Keys are matched exactly and case-sensitively; unknown keys are
                                // ignored. When a key repeats, its last occurrence wins.
                                switch (item.Key)
                                {
                                    case "Touchpad":
                                        Touchpad = item.Value;
                                        break;
                                    case "TouchpadSupported":
                                        TouchpadSupported = item.Value;
                                        break;
                                    case "Touchscreen":
                                        Touchscreen = item.Value;
                                        break;
                                    case "TouchscreenSupported":
                                        TouchscreenSupported = item.Value;
                                        break;
                                    case "AirGesture":
                                        AirGesture = item.Value;
                                        break;
                                    case "AirGestureSupported":
                                        AirGestureSupported = item.Value;
                                        break;
                                }
                            }

                            if (TouchpadSupported == 1)
                            {
                                // Only Touchpad == 1 gives "On"; 0 or any other value gives "Off".
                                AddItemForVanNBaiying("Features.HardwareSettings.SmartSettings.SmartGesture.Touchpad", Touchpad == 1 ? "On" : "Off");
                            }

                            if (TouchscreenSupported == 1)
                            {
                                AddItemForVanNBaiying("Features.HardwareSettings.SmartSettings.SmartGesture.Touchscreen", Touchscreen == 1 ? "On" : "Off");
                            }

                            if (AirGestureSupported == 1)
                            {
                                AddItemForVanNBaiying("Features.HardwareSettings.SmartSettings.SmartGesture.AirGesture", AirGesture == 1 ? "On" : "Off");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("IdeaSmartGesture Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Records the precision touchpad status when the service reports that the feature is
        /// supported.
        /// </summary>
        private static void PrecisionTouchPad()
        {
            try
            {
                Request request = new Request()
                {
                    Contract = "SystemManagement.PrecisionTouchPad",
                    Command = "Get-PrecisionTouchPad",
                    Payload = ""
                };

                var response = _rpcClient.MakeRequest(request.ToJson());
                LogUtil.Logger.Info("Response for [" + request.Contract + "]: [" + request.Command + "]" + Environment.NewLine +
                                    "request:" + Environment.NewLine + request.Payload + "response:" + Environment.NewLine +
                                         response + Environment.NewLine);
                if (response != null)
                {
                    int ErrorCode = Serialization<Response>.FromJson(response).ErrorCode;
                    if (IsServiceRPCNotAavailable(ErrorCode))
                    {
                        UpdateCancelLabel(ErrorCode, "PrecisionTouchPad");
                        return;
                    }

                    string payload = Serialization<Response>.FromJson(response).Payload;
                    // Unlike most collectors here, an empty payload is also rejected, not just a
                    // null one.
                    if (string.IsNullOrEmpty(payload))
                        return;
                    var data = Newtonsoft.Json.JsonConvert.DeserializeObject<DeviceSettingsHeartbeatAddin.Model.PrecisionTouchPad.TouchPadResponse>(payload);
                    // Returns with nothing recorded when Support is false, so an unsupported
                    // touchpad leaves no key.
                    if (data == null || !data.Support)
                        return;
                    // Status 0 maps to "Off" and any nonzero status maps to "On". For example, 2
                    // gives "On".
                    _settingsDictionary.Add("Features.HardwareSettings.Input.PrecisionTouchPad.Status", data.Status == 0 ? "Off" : "On");
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("PrecisionTouchPad Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Records the Fn/Ctrl key swap status when supported, using the same 0 = "Off", nonzero =
        /// "On" mapping as the touchpad collector.
        /// </summary>
        private static void IdeaFnCtrlSwap()
		{
            try
            {
                Request request = new Request()
                {
                    Contract = "SystemManagement.FnCtrlSwap",
                    Command = "Get-FnCtrlSwap",
                    Payload = ""
                };

                var response = _rpcClient.MakeRequest(request.ToJson());
                LogUtil.Logger.Info("Response for [" + request.Contract + "]: [" + request.Command + "]" + Environment.NewLine +
                                    "request:" + Environment.NewLine + request.Payload + "response:" + Environment.NewLine +
                                    response + Environment.NewLine);
                if (response != null)
                {
                    int ErrorCode = Serialization<Response>.FromJson(response).ErrorCode;
                    if (IsServiceRPCNotAavailable(ErrorCode))
                    {
                        UpdateCancelLabel(ErrorCode, "IdeaFnCtrlSwap");
                        return;
                    }

                    string payload = Serialization<Response>.FromJson(response).Payload;
                    if (payload != null)
                    {
                        var data = Newtonsoft.Json.JsonConvert.DeserializeObject<DeviceSettingsHeartbeatAddin.Model.IdeaFnCtrlSwap.FnCtrlResponse>(payload);
                        // The success line is logged only when a supported result is recorded, so
                        // a null payload result or Support false leaves no trace in the log
                        // besides the raw reply.
                        if (data != null && data.Support)
						{
                            _settingsDictionary.Add("Features.HardwareSettings.Input.IdeaFnCtrlSwap.Status", data.Status == 0 ? "Off" : "On");
                            LogUtil.Logger.Info("IdeaFnCtrlSwap: Deserialize success");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("IdeaFnCtrlSwap Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Case-insensitive comparison under the invariant culture. It is used by the capability
        /// lookups below to match "true" regardless of letter case.
        /// </summary>
        private static bool EqualCultureIgnoreCase(string a, string b)
        {
            return string.Equals(a, b, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Ordinal case-insensitive comparison, which compares characters without culture rules.
        /// </summary>
        private static bool EqualOrdinalIgnoreCase(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Turns a boolean string into one of two labels, or defaultVal when it is not a boolean.
        /// For example, "True" or "false" parse, but "1", "yes" and null give defaultVal.
        /// </summary>
        private static string GetStateValue(string strToParse, string defaultVal, string trueVal, string falseVal)
        {
            var state = defaultVal;

            if (bool.TryParse(strToParse, out var val))
            {
                state = val ? trueVal : falseVal;
            }

            return state;
        }

        /// <summary>
        /// True when any capability has exactly this key (case-sensitive) and a value equal to
        /// "true" ignoring case. An empty list gives false.
        /// </summary>
        private static bool Battery_ExistItem(List<Evritra.Modern.Contracts.Battery.Common.Capability> capabilityList, string itemName)
        {
            // The lowercase conversion has no effect on the outcome, because the comparison
            // ignores case anyway; "TRUE", "True" and "true" all match.
            return capabilityList.Any(c => c.Key == itemName && (EqualCultureIgnoreCase(c.Value, bool.TrueString.ToLower())));
        }

        [ExcludeFromCodeCoverage]
        private static bool PointingDevice_ExistItem(List<Evritra.Modern.Plugins.Core.PointingDeviceContracts.Capability> capabilityList, string itemName)
        {
            // Same test as the battery lookup, but for the lowercase key and value fields of the
            // pointing device capability type.
            return capabilityList.Any(o => o.key == itemName && (EqualCultureIgnoreCase(o.value, bool.TrueString)));
        }

        /// <summary>
        /// Same key-and-"true" test for the keyboard manager capability type. The key must match
        /// exactly, while the value matches in any case.
        /// </summary>
        private static bool ThinkKBDManager_ExistItem(List<HeartbeatMetrics.Model.ThinkKBDManager.Capability> capabilityList, string itemName)
        {
            return capabilityList.Any(o => o.key == itemName && (EqualCultureIgnoreCase(o.value, bool.TrueString)));
        }

        /// <summary>
        /// Parses the string as hexadecimal, not decimal. For example, "1A" gives 26 and "10" gives
        /// 16.
        /// </summary>
        private static int TryToInt32(string value)
        {
            int result = 0;
            try
            {
                result = Convert.ToInt32(value, 16);
            }
            catch
            {
                // Any parse failure, such as "G1" or a value too large for an int, is logged and
                // yields 0. The caller cannot tell this apart from a real "0".
                LogUtil.Logger.Error("try to int32 fail");
            }

            return result;
        }

        /// <summary>
        /// Converts an OLED setting into a label. The trigger is checked first, with exact
        /// case-sensitive matches, and the numeric timer in seconds is used only when no known
        /// trigger matches.
        /// </summary>
        private static string GetSettingTimerValue(Evritra.Modern.Contracts.OLED.Setting setting)
        {
            string timerString;
            if (string.Equals(setting.trigger, "None"))
            {
                timerString = "Never";
            }
            else if (string.Equals(setting.trigger, "KeyMouseIdleHalf"))
            {
                timerString = "HalfOfDisplayOffTimer";
            }
            else if (int.TryParse(setting.timer, out var timer))
            {
                // Listed timers get fixed labels, for example 120 gives "2mins". Any other integer
                // gets its raw text plus "sec", so 45 gives "45sec".
                switch (timer)
                {
                    case 0:
                        timerString = "AlwaysOn";
                        break;
                    case 30:
                        timerString = "30sec";
                        break;
                    case 60:
                        timerString = "1min";
                        break;
                    case 120:
                        timerString = "2mins";
                        break;
                    case 180:
                        timerString = "3mins";
                        break;
                    case 300:
                        timerString = "5mins";
                        break;
                    case 600:
                        timerString = "10mins";
                        break;
                    case 900:
                        timerString = "15mins";
                        break;
                    case 1200:
                        timerString = "20mins";
                        break;
                    default:
                        timerString = setting.timer + "sec";
                        break;
                }
            }
            else
            {
                // A non-numeric timer such as "abc" gives "Unknown timer: abc". A null timer gives
                // "Unknown timer: " with nothing after it.
                timerString = "Unknown timer: " + setting.timer;
            }

            return timerString;
        }

        // true value is 1, false value is 0
        private static string GetIntValueState(int intval, string trueVal, string falseVal)
        {
            // Any value other than 0 or 1 returns the literal "Off" rather than falseVal. For
            // example, GetIntValueState(5, "Enabled", "Disabled") returns "Off".
            var state = "Off";
            if (intval == 0)
            {
                state = falseVal;
            }

            if (intval == 1)
            {
                state = trueVal;
            }

            return state;
        }

        /// <summary>
        /// Maps true to trueVal and false to falseVal. A null input returns an empty string, so a
        /// caller can tell "unknown" from "off".
        /// </summary>
        private static string GetBoolValueState(bool? boolvalue, string trueVal, string falseVal)
        {
            var state = "";
            // GetValueOrDefault treats null as false, so null falls through to the next test and
            // matches neither branch.
            if (boolvalue.GetValueOrDefault())
            {
                state = trueVal;
            }
            else if (boolvalue == false)
            {
                state = falseVal;
            }

            return state;
        }

        /// <summary>
        /// Maps the three distance values to the caller's labels. Null or any other enum value
        /// gives an empty string.
        /// </summary>
        private static string GetApproachDistanceTypeValueState(ApproachDistanceType? value, string nearVal, string middleVal, string farVal)
        {
            var state = "";
            if (value == ApproachDistanceType.Near)
            {
                state = nearVal;
            }
            else if (value == ApproachDistanceType.Middle)
            {
                state = middleVal;
            }
            else if (value == ApproachDistanceType.Far)
            {
                state = farVal;
            }

            return state;
        }

        /// <summary>
        /// Same three-way mapping for the leave distance enum. Null or any unlisted value gives an
        /// empty string.
        /// </summary>
        private static string GetPresenceLeaveDistanceTypeValueState(PresenceLeaveDistanceType? value, string nearVal, string middleVal, string farVal)
        {
            var state = "";
            if (value == PresenceLeaveDistanceType.Near)
            {
                state = nearVal;
            }
            else if (value == PresenceLeaveDistanceType.Middle)
            {
                state = middleVal;
            }
            else if (value == PresenceLeaveDistanceType.Far)
            {
                state = farVal;
            }

            return state;
        }

        /// <summary>
        /// The meaning of the value depends on the sensor type. Camera sensors get fixed duration
        /// labels and ignore the three label arguments, while any other sensor type, including
        /// null, uses the fast/medium/slow labels.
        /// </summary>
        private static string GetPresenceLeaveWaitTimeTypeValueState(uint value, string fastVal, string mediumVal, string slowVal,
            SensorType? sensorType)
        {
            var state = "";
            if (sensorType == SensorType.Camera)
            {
                // Duration:  0 – immediately, 1 – 10 seconds, 2 – 30 seconds 3 – 120 seconds
                switch (value)
                {
                    // Camera example: value 2 gives "30 seconds". Values above 3 give an empty
                    // string.
                    case 0: state = "Immediately"; break;
                    case 1: state = "10 seconds"; break;
                    case 2: state = "30 seconds"; break;
                    case 3: state = "2 minutes"; break;
                }
            }
            else
            {
                // 0 - Near (Fast), 1 - Middle(Medium), 2 - Far(Slow)
                switch (value)
                {
                    // For non-camera sensors, only 0, 1 and 2 map to labels; 3 or more gives an
                    // empty string.
                    case 0:
                        state = fastVal;
                        break;
                    case 1:
                        state = mediumVal;
                        break;
                    case 2:
                        state = slowVal;
                        break;
                }
            }

            return state;
        }

        /// <summary>
        /// Maps a numeric version to a name by range. For example, 24600 lies in [24576, 28672) and
        /// gives "DYTC60". Values outside the listed ranges give an empty string.
        /// </summary>
        private static string GetDYTCVersionString(ulong nSupportDYTCVersion)
        {
            var strDYTCVersion = string.Empty;
            if (nSupportDYTCVersion >= 20480 && nSupportDYTCVersion < 24576)
            {
                strDYTCVersion = "DYTC50";
            }
            else if (nSupportDYTCVersion >= 24576 && nSupportDYTCVersion < 28672)
            {
                strDYTCVersion = "DYTC60";
            }
            else if (8 == nSupportDYTCVersion ||
                     (nSupportDYTCVersion >= 32768 && nSupportDYTCVersion < 36864))
            {
                strDYTCVersion = "DYTC80";
            }

            return strDYTCVersion;
        }

        /// <summary>
        /// Decides from the third part of the OS version string whether the build number's leading
        /// two digits are at least 21.
        /// </summary>
        private static bool IsNewWindowsOS()
        {
            var IsNewWindowsOS = false;

            try
            {
                var versionString = Device.Os.OsFullVersion;
                // The version is split on dots, and only the third part is used. Strings with
                // fewer than three parts leave the result false.
                var versions = versionString.Split('.');
                if (versions.Length >= 3)
                {
                    var winBuildNumber = Convert.ToInt64(versions[2]);
                    // Divides by 10 until the value is 100 or less. For example, 22000 becomes
                    // 2200, then 220, then 22, giving true, while 19045 reduces to 19, giving
                    // false.
                    while (winBuildNumber > 100)
                    {
                        winBuildNumber /= 10;
                    }
                    IsNewWindowsOS = winBuildNumber >= 21;
                }
            }
            catch (Exception)
            {
            }

            return IsNewWindowsOS;
        }

        /// <summary>
        /// Builds one combined capability list from several sources and logs it once. The sources
        /// are appended in a fixed order, and any that return null are skipped.
        /// </summary>
        private static void GetCapabilityMetrics()
		{
            try
            {
                // Every source appends into this list's CapabilityList, so the logged order
                // follows the order of the calls below.
                var totalCapabilityList = new DeviceSettingsHeartbeatAddin.Model.BatteryMgmt.MetricsCapabilityList();

                var machineInfoMetrics = GetMachineInfoMetrics();
                if (machineInfoMetrics != null)
                {
                    totalCapabilityList.CapabilityList.AddRange(machineInfoMetrics);
                }
                
                var ideaCapabilityMetrics = GetIdeaNotebookCapabilityMetrics();
                if (ideaCapabilityMetrics != null)
                {
                    totalCapabilityList.CapabilityList.AddRange(ideaCapabilityMetrics);
                }

                var toolbarInfoMetrics = GetToolbarInfoMetrics();
                if (toolbarInfoMetrics != null)
                {
                    totalCapabilityList.CapabilityList.AddRange(toolbarInfoMetrics);
                }

                var batteryWidgetInfoMetrics = GetBatteryWidgetInfoMetrics();
                if (batteryWidgetInfoMetrics != null)
                {
                    totalCapabilityList.CapabilityList.AddRange(batteryWidgetInfoMetrics);
                }

                // The audio profile source does not catch its own exceptions. If it throws,
                // control jumps to the catch below, and LogCapability is never called for this
                // run.
                var dolbyCapabilityInfo = GetDolbyCapabilityMetrics();
                if (dolbyCapabilityInfo != null)
                {
                    totalCapabilityList.CapabilityList.AddRange(dolbyCapabilityInfo);
                }

                var allAddinsVersions = GetAllAddinsVersions();
                if (allAddinsVersions != null)
                {
                    totalCapabilityList.CapabilityList.AddRange(allAddinsVersions);
                }

                var ecmCapabilityInfo = GetECMMetrics();
                if (ecmCapabilityInfo != null)
                {
                    totalCapabilityList.CapabilityList.AddRange(ecmCapabilityInfo);
                }

                var privacyProtectionInfo = GetPrivacyProtectionMetrics();
                if (privacyProtectionInfo != null)
                {
                    totalCapabilityList.CapabilityList.AddRange(privacyProtectionInfo);
                }

                var cvdspzeroTouchMetrics = GetCVDSPZeroTouchMetrics();
                if (cvdspzeroTouchMetrics != null)
                {
                    totalCapabilityList.CapabilityList.AddRange(cvdspzeroTouchMetrics);
                }

                // Reached only if every source returned or yielded null without throwing; partial
                // results are not logged.
                DeviceSettingsHeartbeatAddin.Services.EventLogger.Instance.LogCapability(totalCapabilityList);
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Info("GetCapabilityMetrics Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Fetches capability entries from the audio profile service. It returns null when the
        /// reply is null, the service is reported unavailable, or the payload is null. Exceptions
        /// are not caught here.
        /// </summary>
        private static List<HeartbeatMetrics.Model.Power.Capability> GetDolbyCapabilityMetrics()
        {
            // No payload is set, so the request carries whatever default Request gives its
            // Payload.
            var request = new Request
            {
                Contract = "SystemManagement.AudioProfile",
                Command = "Get-CapabilityMetrics",
            };

            var response = _rpcClient.MakeRequest(request.ToJson());
            LogUtil.Logger.Info("Response for [" + request.Contract + "]: [" + request.Command + "]" + Environment.NewLine +
                                 "request:" + Environment.NewLine + request.Payload + "response:" + Environment.NewLine +
                                 response + Environment.NewLine);
            if (response != null)
            {
                int ErrorCode = Serialization<Response>.FromJson(response).ErrorCode;
                if (IsServiceRPCNotAavailable(ErrorCode))
                {
                    UpdateCancelLabel(ErrorCode, "GetDolbyCapabilityMetrics");
                    return default(List<HeartbeatMetrics.Model.Power.Capability>);
                }

                string payload = Serialization<Response>.FromJson(response).Payload;
                if (payload != null)
                {
                    DeviceSettingsHeartbeatAddin.Model.BatteryMgmt.MetricsCapabilityList data = Newtonsoft.Json.JsonConvert.DeserializeObject<DeviceSettingsHeartbeatAddin.Model.BatteryMgmt.MetricsCapabilityList>(payload);
                    // The null-conditional operator returns null when the payload deserializes to
                    // null, and the caller then skips this source.
                    return data?.CapabilityList;
                }
            }

            return default(List<HeartbeatMetrics.Model.Power.Capability>);
        }

        /// <summary>
        /// Fetches capability entries from the battery management service, following the same
        /// request, availability-check and null-return path as the audio profile fetch.
        /// </summary>
        private static List<HeartbeatMetrics.Model.Power.Capability> GetIdeaNotebookCapabilityMetrics()
        {
            var request = new Request
            {
                Contract = "SystemManagement.BatteryMgmt",
                Command = "Get-CapabilityMetrics",
            };

            var response = _rpcClient.MakeRequest(request.ToJson());
            LogUtil.Logger.Info("Response for [" + request.Contract + "]: [" + request.Command + "]" + Environment.NewLine +
                                 "request:" + Environment.NewLine + request.Payload + "response:" + Environment.NewLine +
                                 response + Environment.NewLine);
            if (response != null)
            {
                int ErrorCode = Serialization<Response>.FromJson(response).ErrorCode;
                if (IsServiceRPCNotAavailable(ErrorCode))
                {
                    UpdateCancelLabel(ErrorCode, "GetIdeaNotebookCapabilityMetrics");
                    return default(List<HeartbeatMetrics.Model.Power.Capability>);
                }

                string payload = Serialization<Response>.FromJson(response).Payload;
                if (payload != null)
                {
                    DeviceSettingsHeartbeatAddin.Model.BatteryMgmt.MetricsCapabilityList data = Newtonsoft.Json.JsonConvert.DeserializeObject<DeviceSettingsHeartbeatAddin.Model.BatteryMgmt.MetricsCapabilityList>(payload);
                    return data?.CapabilityList;
                }
            }

            return default(List<HeartbeatMetrics.Model.Power.Capability>);
        }

        /// <summary>
        /// Builds four fixed capability entries from SMBIOS and OS information, without any RPC
        /// call.
        /// </summary>
        private static List<HeartbeatMetrics.Model.Power.Capability> GetMachineInfoMetrics()
        {
            var smbios = Device.Smbios;
            var os = Device.Os;
            
            string osskuValue = null;
            // S mode takes precedence over the SKU. An S mode system reports "SMode" even when its
            // SKU is Win11 or Win10.
            if (os.IsSMode)
            {
                osskuValue = "SMode";
            }
            else if(os.OsSku.ToLower().Equals("win11"))
            {
                osskuValue = "Win11";
            }
            else if (os.OsSku.ToLower().Equals("win10"))
            {
                osskuValue = "Win10";
            }

            var capabilityList = new List<HeartbeatMetrics.Model.Power.Capability>
            {
                new HeartbeatMetrics.Model.Power.Capability
                {
                    // The entries are always these four keys in this order. CurrentOSVersion may
                    // carry a null value, and the BIOS, model and family values are passed through
                    // from SMBIOS as they are.
                    Key = "BiosVersion",
                    Value = smbios.BiosVersion,
                },
                new HeartbeatMetrics.Model.Power.Capability
                {
                    Key = "MTM",
                    Value = smbios.Mtm,
                },
                new HeartbeatMetrics.Model.Power.Capability
                {
                    Key = "FamilyName",
                    Value = smbios.Family,
                },
                new HeartbeatMetrics.Model.Power.Capability
                {
                    Key = "CurrentOSVersion",
                    Value = osskuValue,
                }
            };

            return capabilityList;
        }
    }
}
