/*
 * Collects cooling, presence-sensing, flip-to-boot and privacy settings for heartbeat metrics,
 * writing each as a dotted feature key with a text value, either straight into _settingsDictionary
 * or through AddItemForVanNBaiying. Most methods build a JSON Request and send it through the
 * shared static _rpcClient. They stop early via UpdateCancelLabel when IsServiceRPCNotAavailable
 * accepts the reply's error code, and otherwise deserialize the payload and map numbers or bit
 * flags to strings such as "On"/"Off" or "Near"/"Middle"/"Far". ZeroTouch first asks a
 * HumanPresenceDetection client directly and uses the SmartSense RPC contract only when that
 * client reports no capability or throws. Every method catches and logs all exceptions, so a
 * failure keeps whatever keys were added before it.
 */
using HeartbeatMetrics.Model.Power;
using Evritra.VantageService.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace DeviceSettingsHeartbeatAddin
{
    public partial class HeartBeatMetrics
    {
        /// <summary>
        /// Makes two RPC calls in sequence: a capability query that records the newest supported
        /// version, then a mode query that records the current mode, auto-transition state and
        /// error code. The second call runs even when the first reply is null or has no payload. It
        /// is skipped only when the service is reported unavailable or when none of the six version
        /// flags are set.
        /// </summary>
        private static void IdeaIntelligentCooling()
        {
            try
            {
                Request request = new Request
                {
                    Contract = ContractConstants.Get.ContractName,
                    Command = ContractConstants.Get.CommandNameGetCapability,
                    Payload = ""
                };

                // Returns the raw JSON reply text, which may be null; every use below is guarded
                // by the null check.
                var response = _rpcClient.MakeRequest(request.ToJson());
                LogUtil.Logger.Info("Response for [" + request.Contract + "]: [" + request.Command + "]" + Environment.NewLine + "request:" + Environment.NewLine + request.Payload + "response:" +
                                    Environment.NewLine + response + Environment.NewLine);
                if (response != null)
                {
                    // The reply is parsed once for its error code and again for its payload; an
                    // unavailable service ends the whole method, so the mode query is not
                    // attempted.
                    var errorCode = Serialization<Response>.FromJson(response).ErrorCode;
                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode, "IdeaIntelligentCooling");
                        return;
                    }
                    var result = Serialization<Response>.FromJson(response).Payload;
                    if (result != null)
                    {
                        var capabilityResult = JsonConvert.DeserializeObject<CapabilityResponse>(result);
                        // A missing result or a capability mask with none of ITS3–ITS5 or
                        // DispatcherV2–V4 set ends the method here, so no version and no mode
                        // entries are written for such devices.
                        if (capabilityResult == null || (capabilityResult.Capabilities & (CapabilityType.ITS3 | CapabilityType.ITS4 | CapabilityType.ITS5| CapabilityType.DispatcherV2|CapabilityType.DispatcherV3|CapabilityType.DispatcherV4)) == 0)
                        {
                            return;
                        }
                        // Flags are tested from newest to oldest, and only the first match is
                        // written. For example, a mask holding both ITS4 and DispatcherV2 records
                        // "DispatcherV2", because the Dispatcher checks come before the ITS
                        // checks.
                        if ((capabilityResult.Capabilities & CapabilityType.DispatcherV4) == CapabilityType.DispatcherV4)
                        {
                            AddItemForVanNBaiying("Features.HardwareSettings.Power.ITS.Version", "DispatcherV4");
                        }
                        else if ((capabilityResult.Capabilities & CapabilityType.DispatcherV3) == CapabilityType.DispatcherV3)
                        {
                            AddItemForVanNBaiying("Features.HardwareSettings.Power.ITS.Version", "DispatcherV3");
                        }
                        else if ((capabilityResult.Capabilities & CapabilityType.DispatcherV2) == CapabilityType.DispatcherV2)
                        {
                            AddItemForVanNBaiying("Features.HardwareSettings.Power.ITS.Version", "DispatcherV2");
                        }
                        else if((capabilityResult.Capabilities&CapabilityType.ITS5) == CapabilityType.ITS5)
                        {
                            AddItemForVanNBaiying("Features.HardwareSettings.Power.ITS.Version", "ITS5");
                        }
                        else if ((capabilityResult.Capabilities & CapabilityType.ITS4) == CapabilityType.ITS4)
                        {
                            AddItemForVanNBaiying("Features.HardwareSettings.Power.ITS.Version", "ITS4");
                        }
                        else if ((capabilityResult.Capabilities & CapabilityType.ITS3) == CapabilityType.ITS3)
                        {
                            AddItemForVanNBaiying("Features.HardwareSettings.Power.ITS.Version", "ITS3");
                        }
                        LogUtil.Logger.Info("Idea intelligent cooling: Deserialize success");
                    }
                }

                // The mode request reuses the same contract with a settings-list payload; its
                // reply is handled in the same order: null check, availability check, then
                // payload.
                request = new Request
                {
                    Contract = ContractConstants.Get.ContractName,
                    Command = ContractConstants.Get.CommandNameGetITSMode,
                    Payload = "{\"settingList\":[{\"key\":\"UISupportGeekMode\",\"value\":\"True\"}]}"
                };

                response = _rpcClient.MakeRequest(request.ToJson());
                LogUtil.Logger.Info("Response for [" + request.Contract + "]: [" + request.Command + "]" + Environment.NewLine + "request:" + Environment.NewLine + request.Payload + "response:" +
                                    Environment.NewLine + response + Environment.NewLine);
                if (response != null)
                {
                    var errorCode = Serialization<Response>.FromJson(response).ErrorCode;
                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode, "IdeaIntelligentCooling");
                        return;
                    }
                    var result = Serialization<Response>.FromJson(response).Payload;
                    if (result != null)
                    {
                        // ITSMode, IsAutoTransitionEnabled and ErrorCode are nullable, and each
                        // key is written only when its value is present.
                        var powerSettingsRes = JsonConvert.DeserializeObject<PowerSettingsResponse>(result);
                        if (powerSettingsRes != null)
                        {
                            errorCode = 255;

                            if (powerSettingsRes.ITSMode != null)
                            {
                                AddItemForVanNBaiying("Features.HardwareSettings.Power.ITS.CurrentMode", powerSettingsRes.ITSMode.ToString());
                            }

                            if (powerSettingsRes.IsAutoTransitionEnabled != null)
                            {
                                // Only an explicit true maps to "On"; false maps to "Off", and
                                // null writes nothing at all.
                                AddItemForVanNBaiying("Features.HardwareSettings.Power.ITS.ITSAutoTransition",
                                        powerSettingsRes.IsAutoTransitionEnabled == true ? "On" : "Off");
                            }

                            if (powerSettingsRes.ErrorCode != null)
                            {
                                AddItemForVanNBaiying("Features.HardwareSettings.Power.ITS.ErrorCode", powerSettingsRes.ErrorCode.ToString());
                                errorCode = powerSettingsRes.ErrorCode.Value;
                            }

                            LogUtil.Logger.Info("idea intelligent cooling: Deserialize success");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // All failures, including JSON parse errors, are logged at Info and swallowed; any
                // entries added before the throw stay in place.
                LogUtil.Logger.Info("IdeaIntelligentCooling Exception: " + ex.Message);
            }

        }

        /// <summary>
        /// Reads presence-detection settings in two ways. First it queries a HumanPresenceDetection
        /// client directly and returns after a successful collection. If that client reports no
        /// capability or throws, control falls through to the second try block, which asks the
        /// SmartSense RPC contract and decodes numeric settings itself. Both paths write the same
        /// feature keys, so they are meant to be exclusive, and the return after the direct path
        /// keeps the RPC path from adding the same keys again.
        /// </summary>
        private static void ZeroTouch()
        {
            try
            {
                // The using block disposes the client when the block exits, including through the
                // early return once collection succeeds.
                using (SmartSenseHsaRpcClient.HumanPresenceDetection humanPresenceDetectionInternal = new SmartSenseHsaRpcClient.HumanPresenceDetection())
                {
                    var setting = humanPresenceDetectionInternal.GetAllSetting();

                    // When Capacity is false the whole block is skipped with no return, so
                    // execution continues into the RPC path below.
                    if (setting.Capacity)
                    {
                        // Each setting is turned into display text by helper methods. The distance
                        // and wait-time helpers pick from three labels, and the wait-time helper
                        // also takes SensorType into account.
                        string zeroTouchLogin = GetBoolValueState(setting.ApproachEnabled, "On", "Off"),
                               wakeAutoAdjust = GetBoolValueState(setting.ApproachDistanceAutoAdjust, "On", "Off"),
                               approachDistanceType = GetApproachDistanceTypeValueState(setting.ApproachDistance, "Near", "Middle", "Far"),
                               registerFaceID = GetBoolValueState(setting.FaceIdRegistered, "On", "Off"),
                               zeroTouchLock = GetBoolValueState(setting.PresenceLeaveEnabled, "On", "Off"),
                               presenceLeaveAutoAdjust = GetBoolValueState(setting.PresenceLeaveDistanceAutoAdjust, "On", "Off"),
                               presenceLeaveDistanceType = GetPresenceLeaveDistanceTypeValueState(setting.PresenceLeaveDistance, "Near", "Middle", "Far"),
                               presenceLeaveWaitTimeType = GetPresenceLeaveWaitTimeTypeValueState(setting.PresenceLeaveWaitTime, "Fast", "Medium", "Slow", setting.SensorType),
                               presenceLeaveCameraAssist = GetBoolValueState(setting.PresenceLeaveCameraAssist, "Checked", "UnChecked"),
                               videoAutoPauseResumeEnabled = GetBoolValueState(setting.VideoAutoPauseResumeEnabled, "On", "Off");

                        // An entry is written only when its mapped text is non-blank. Some keys go
                        // through AddItemForVanNBaiying and others straight into
                        // _settingsDictionary, and that split matches the one used in the RPC
                        // path.
                        if (!string.IsNullOrWhiteSpace(zeroTouchLogin))
                            AddItemForVanNBaiying("Features.HardwareSettings.SmartSettings.IntelligentSecurity.ZeroTouchLogin", zeroTouchLogin);
                        if (!string.IsNullOrWhiteSpace(approachDistanceType))
                            _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentSecurity.ApproachDistance", approachDistanceType);
                        if (!string.IsNullOrWhiteSpace(registerFaceID))
                            _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentSecurity.FaceIdRegistered", registerFaceID);
                        if (!string.IsNullOrWhiteSpace(zeroTouchLock))
                            AddItemForVanNBaiying("Features.HardwareSettings.SmartSettings.IntelligentSecurity.ZeroTouchLock ", zeroTouchLock);
                        if (!string.IsNullOrWhiteSpace(presenceLeaveDistanceType))
                            _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentSecurity.LeaveDistanceThreshold", presenceLeaveDistanceType);
                        if (!string.IsNullOrWhiteSpace(presenceLeaveWaitTimeType))
                            _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentSecurity.LeaveWait", presenceLeaveWaitTimeType);
                        if (!string.IsNullOrWhiteSpace(videoAutoPauseResumeEnabled))
                            AddItemForVanNBaiying("Features.HardwareSettings.SmartSettings.IntelligentMedia.VideoPlayback", videoAutoPauseResumeEnabled);
                        //By default, ForwardingOnly sensor don’t have below 3 features
                        if (setting.SensorType != SmartSenseHsaRpcClient.SensorType.ForwardingOnly)
                        {
                            if (!string.IsNullOrWhiteSpace(wakeAutoAdjust))
                                _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentSecurity.WakeAutoAdjust", wakeAutoAdjust);
                            if (!string.IsNullOrWhiteSpace(presenceLeaveAutoAdjust))
                                _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentSecurity.LeaveAutoAdjust", presenceLeaveAutoAdjust);
                            if (!string.IsNullOrWhiteSpace(presenceLeaveCameraAssist))
                                _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentSecurity.CameraDetect", presenceLeaveCameraAssist);
                        }

                        // EnabledYogaMode is a flag set. Each matching flag appends one word and a
                        // trailing space, so Clamshell plus Tent gives "Clamshell Tent ". The key
                        // is written even when no flag matches, in which case its value is an
                        // empty string.
                        if (setting.EnabledYogaMode != null)
                        {
                            String SupportedYogaMode = String.Empty;
                            if ((setting.EnabledYogaMode & SmartSenseHsaRpcClient.YogaModeType.Clamshell) != SmartSenseHsaRpcClient.YogaModeType.None)
                                SupportedYogaMode += "Clamshell ";
                            // A tablet flag is reported as "Book" or "Stand" depending on a bit in
                            // the client's own Capability value, not on EnabledYogaMode.
                            if ((setting.EnabledYogaMode & SmartSenseHsaRpcClient.YogaModeType.TabletPC) != SmartSenseHsaRpcClient.YogaModeType.None)
                            {
                                int BookModeFlag = 0x00002000;  //ModeBook capability
                                if (((int)humanPresenceDetectionInternal.Capability & BookModeFlag) != 0)
                                    SupportedYogaMode += "Book ";
                                else
                                    SupportedYogaMode += "Stand ";
                            }
                            if ((setting.EnabledYogaMode & SmartSenseHsaRpcClient.YogaModeType.ModeTent) != SmartSenseHsaRpcClient.YogaModeType.None)
                            {
                                SupportedYogaMode += "Tent ";
                            }
                            if ((setting.EnabledYogaMode & SmartSenseHsaRpcClient.YogaModeType.ModePad) != SmartSenseHsaRpcClient.YogaModeType.None)
                            {
                                SupportedYogaMode += "Pad ";
                            }
                            _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentMedia.YogaMode", SupportedYogaMode);
                        }

                        // The next two requests go to the same client through HandleRequest with a
                        // JSON command string; their flat key/value payloads are merged into one
                        // map before anything is decided.
                        var request = new Model.ZeroTouch.InternalRequest
                        {
                            Command = "Get-ExtendCapabilities",
                            Payload = string.Empty
                        };

                        // Supported flags and current states share this map. Duplicate keys make
                        // Dictionary.Add throw, and the catch below would then send control to the
                        // RPC path.
                        var capabilitiesAndStatus = new Dictionary<string, string>();

                        var rawResponse = humanPresenceDetectionInternal.HandleRequest(request.ToJson());
                        LogUtil.Logger.Info("ZeroTouch CommandGet_ExtendCapabilities " + request.ToJson() + " " + rawResponse);
                        if (rawResponse != null)
                        {
                            var response = Evritra.VantageService.Utilities.SerializeUtil.Serialization<Model.ZeroTouch.InternalResponse>.FromJson(rawResponse);
                            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Payload);
                            foreach (var pair in dict)
                            {
                                // Capability keys get a "_Supported" suffix so they can sit beside
                                // the same-named state keys from Get-HPDStatus. For example,
                                // "Approach_WeakDevice_BatterySaver" becomes
                                // "Approach_WeakDevice_BatterySaver_Supported".
                                capabilitiesAndStatus.Add(pair.Key+"_Supported", pair.Value);
                            }
                        }

                        request = new Model.ZeroTouch.InternalRequest
                        {
                            Command = "Get-HPDStatus",
                            Payload = string.Empty
                        };

                        rawResponse = humanPresenceDetectionInternal.HandleRequest(request.ToJson());
                        LogUtil.Logger.Info("ZeroTouch CommandGet_HPDStatus " + request.ToJson() + " " + rawResponse);
                        if (rawResponse != null)
                        {
                            var response = Evritra.VantageService.Utilities.SerializeUtil.Serialization<Model.ZeroTouch.InternalResponse>.FromJson(rawResponse);
                            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Payload);
                            foreach (var pair in dict)
                            {
                                capabilitiesAndStatus.Add(pair.Key, pair.Value);
                            }
                        }

                        bool supportLockWithExternalMonitor = false;
                        bool supportLoginWithExternalMonitor = false;
                        bool supportLoginWithBatterySaver = false;
                        string BeepForPresenceDetect = null;
                        string CameraForDeskTop = null;
                        string AutoOFF = null;
                        // Keys are compared case-insensitively. Each value goes through
                        // Convert.ToInt32, so a non-numeric value throws FormatException and ends
                        // up in the catch. The variable names stand for these keys:
                        // CameraForDeskTop holds Leave_TurnOffDisplay_ExternalMonitor,
                        // BeepForPresenceDetect holds Approach_WeakDevice_ExternalMonitor, and
                        // AutoOFF holds Approach_WeakDevice_BatterySaver.
                        foreach (var pair in capabilitiesAndStatus)
                        {
                            if (string.Compare(pair.Key, "Leave_TurnOffDisplay_ExternalMonitor_Supported", true) == 0)
                                supportLockWithExternalMonitor = Convert.ToInt32(pair.Value) == 1;
                            if (string.Compare(pair.Key, "Approach_WeakDevice_ExternalMonitor_Supported", true) == 0)
                                supportLoginWithExternalMonitor = Convert.ToInt32(pair.Value) == 1;
                            if (string.Compare(pair.Key, "Approach_WeakDevice_BatterySaver_Supported", true) == 0)
                                supportLoginWithBatterySaver = Convert.ToInt32(pair.Value) == 1;

                            if (string.Compare(pair.Key, "Leave_TurnOffDisplay_ExternalMonitor", true) == 0)
                                CameraForDeskTop = (Convert.ToInt32(pair.Value) == 1 ? "On" : "Off");
                            if (string.Compare(pair.Key, "Approach_WeakDevice_ExternalMonitor", true) == 0)
                                BeepForPresenceDetect = (Convert.ToInt32(pair.Value) == 1 ? "On" : "Off");
                            if (string.Compare(pair.Key, "Approach_WeakDevice_BatterySaver", true) == 0)
                                AutoOFF = (Convert.ToInt32(pair.Value) == 1 ? "On" : "Off");
                        }
                        // A key is written only when its "_Supported" value was 1. Its value is
                        // "On"/"Off" from the state reply, or null if that reply had no matching
                        // key. For example, BatterySaver_Supported "1" with state "0" writes
                        // LoginWithBatterySaver = "Off".
                        if (supportLockWithExternalMonitor)
                            _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentMedia.LockWithExternalMonitor", CameraForDeskTop);
                        if (supportLoginWithExternalMonitor)
                            _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentMedia.LoginWithExternalMonitor", BeepForPresenceDetect);
                        if (supportLoginWithBatterySaver)
                            _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentMedia.LoginWithBatterySaver", AutoOFF);
                        LogUtil.Logger.Info("Zero Touch: metrics collect success");
                        // Returning here is what keeps the RPC path from running after a
                        // successful direct collection.
                        return;
                    }
                }

            }
            catch (Exception ex)
            {
                // After logging, execution continues into the RPC path, so a throw partway through
                // can leave direct-path keys that the RPC path may add again.
                LogUtil.Logger.Info("ZeroTouch Exception: " + ex.Message);
            }

            try
            {
                // The RPC path, reached only when the direct client lacked capability or failed.
                // It asks the SmartSense contract for a settings list and decodes each numeric
                // value itself.
                Request request = new Request
                {
                    Contract = "SystemManagement.SmartSense",
                    Command = "Get-HPDSettings",
                    Payload = ""
                };

                var response = _rpcClient.MakeRequest(request.ToJson());
                LogUtil.Logger.Info("Response for [" + request.Contract + "]: [" + request.Command + "]" + Environment.NewLine + "request:" + Environment.NewLine + request.Payload + "response:" +
                                    Environment.NewLine + response + Environment.NewLine);
                if (response != null)
                {
                    var errorCode = Serialization<Response>.FromJson(response).ErrorCode;
                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode, "ZeroTouch");
                        return;
                    }
                    var result = Serialization<Response>.FromJson(response).Payload;
                    if (result != null)
                    {
                        var zeroTouchSettingRes = JsonConvert.DeserializeObject<Evritra.Modern.Contracts.SmartSense.SmartSenseSettingsResponse>(result);
                        if (zeroTouchSettingRes != null && zeroTouchSettingRes.SettingList != null)
                        {
                            // Items are handled in list order. A "Capability" item that fails the
                            // check returns from the method, so items listed before it have
                            // already been written and items after it are never read.
                            foreach (var item in zeroTouchSettingRes.SettingList)
                            {
                                switch (item.Key)
                                {
                                    case "Capability":
                                        var capability = TryToInt32(item.Value);
                                        LogUtil.Logger.Info(string.Format("capability {0}", capability));
                                        // Capability passes when its number is above 1 or its text
                                        // is "true" in any case; anything else ends ZeroTouch.
                                        if (capability > 1 || item.Value.ToLower() == "true")
                                        {
                                            LogUtil.Logger.Info("Zero Touch: Support Zero Touch By Addin Contract");
                                        }
                                        else
                                        {
                                            return;
                                        }
                                        break;
                                    case "Approach":
                                        var approach = TryToInt32(item.Value);
                                        LogUtil.Logger.Info(string.Format("approach {0}", approach));
                                        // Values of 0 or 1 write nothing. Above 1, only 3 or 5
                                        // mean "On", so 2 or 4 write "Off".
                                        if (approach > 1)
                                        {
                                            AddItemForVanNBaiying("Features.HardwareSettings.SmartSettings.IntelligentSecurity.ZeroTouchLogin", (approach == 3 || approach == 5) ? "On" : "Off");
                                        }
                                        break;
                                    case "ApproachDistance":
                                        // Only the low four bits count, minus one. For example, 18
                                        // gives 18 % 16 = 2, then 1, which maps to "Middle". A
                                        // value of 16 gives -1 and is skipped, and any result of 2
                                        // or more maps to "Far".
                                        var approachDistance = TryToInt32(item.Value) % 16 - 1;
                                        LogUtil.Logger.Info(string.Format("ApproachDistance {0}", approachDistance));
                                        if (approachDistance >= 0)
                                        {
                                            _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentSecurity.ApproachDistance", (approachDistance) == 0 ? "Near" : (approachDistance) == 1 ? "Middle" : "Far");
                                        }
                                        break;
                                    case "FacialFeatureRegistered":
                                        var facialFeature = TryToInt32(item.Value);
                                        LogUtil.Logger.Info(string.Format("FacialFeatureRegistered {0}", facialFeature));
                                        // Always writes an entry. The value is "Off" when the
                                        // number is 1 or the text is "false", and "On" otherwise,
                                        // so a value of 2 gives "On".
                                        _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentSecurity.FaceIdRegistered", (facialFeature != 1 && item.Value.ToLower() != "false") ? "On" : "Off");
                                        break;
                                    case "PresentLeave":
                                        var presentLeave = TryToInt32(item.Value);
                                        LogUtil.Logger.Info(string.Format("PresentLeave {0}", presentLeave));
                                        // Same rule as Approach: 3 or 5 gives "On", other values
                                        // above 1 give "Off", and 0 or 1 write nothing.
                                        if (presentLeave > 1)
                                        {
                                            AddItemForVanNBaiying("Features.HardwareSettings.SmartSettings.IntelligentSecurity.ZeroTouchLock ", (presentLeave == 3 || presentLeave == 5) ? "On" : "Off");
                                        }
                                        break;
                                    case "LeaveWait":
                                        // Same low-four-bits-minus-one decoding as
                                        // ApproachDistance, mapped to wait labels. For example, 17
                                        // gives 0, which is "Fast", and 19 gives 2, which is
                                        // "Slow".
                                        var leaveWait = TryToInt32(item.Value) % 16 - 1;
                                        LogUtil.Logger.Info(string.Format("LeaveWait {0}", leaveWait));
                                        if (leaveWait >= 0)
                                        {
                                            _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentSecurity.LeaveWait", (leaveWait) == 0 ? "Fast" : (leaveWait) == 1 ? "Medium" : "Slow");
                                        }
                                        break;
                                    case "LeaveDistance":
                                        // Decoded exactly like ApproachDistance but written under
                                        // the LeaveDistanceThreshold key.
                                        var leaveDistance = TryToInt32(item.Value) % 16 - 1;
                                        LogUtil.Logger.Info(string.Format("LeaveDistance {0}", leaveDistance));
                                        if (leaveDistance >= 0)
                                        {
                                            _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentSecurity.LeaveDistanceThreshold", (leaveDistance) == 0 ? "Near" : (leaveDistance) == 1 ? "Middle" : "Far");
                                        }
                                        break;
                                    // Keys that are not listed are ignored, so extra settings in
                                    // the reply do no harm.
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Info("ZeroTouch Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Asks the FlipToBoot contract for its capability list and records the current mode only
        /// for devices that report support. Unlike the other methods, it does not log the raw
        /// reply.
        /// </summary>
        private static void FlipToBoot()
        {
            try
            {
                Request request = new Request
                {
                    Contract = "SystemManagement.FlipToBoot",
                    Command = "Get-Capability",
                    Payload = ""
                };
                // Starts false, so CurrentMode is ignored until a "Supported" item with value 1
                // has been seen.
                bool FTB_supported = false;
                var response = _rpcClient.MakeRequest(request.ToJson());
                if (response != null)
                {
                    var errorCode = Serialization<Response>.FromJson(response).ErrorCode;
                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode, "FlipToBoot");
                        return;
                    }
                    var result = Serialization<Response>.FromJson(response).Payload;
                    if (result != null)
                    {
                        var res = Serialization<SettingList>.FromJson(result).SettingListItem;
                        // Order in the list matters: "Supported" must come before "CurrentMode". A
                        // list of [CurrentMode, Supported=1] writes nothing, because the flag is
                        // still false when CurrentMode is read.
                        for (var i = 0; i < res.Count; i++)
                        {
                            if (res[i].Key == "Supported")
                            {
                                // A later "Supported" item overwrites an earlier one, so the last
                                // one seen before CurrentMode decides.
                                FTB_supported = (res[i].Value == 1) ? true : false;
                            }
                            if (res[i].Key == "CurrentMode" && FTB_supported == true)
                            {
                                // The numeric mode is mapped to "On"/"Off" by the shared helper
                                // and written through AddItemForVanNBaiying.
                                var flipToBootState = GetIntValueState(res[i].Value, "On", "Off");
                                AddItemForVanNBaiying("Features.HardwareSettings.Power.PowerSettings.FlipToBoot", flipToBootState);
                            }
                        }
                        LogUtil.Logger.Info("flip to boot: metrics collect success");
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Info("FlipToBoot Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads every privacy-protection setting in one call. It first gathers the integer values
        /// by key and writes them only when the device reports support equal to 1.
        /// </summary>
        private static void PrivacyProtection()
        {
            try
            {
                Request request = new Request
                {
                    Contract = "SystemManagement.PrivacyProtection",
                    Command = "Get-AllSettings",
                    Payload = ""
                };
                var response = _rpcClient.MakeRequest(request.ToJson());
                LogUtil.Logger.Info("Response for [" + request.Contract + "]: [" + request.Command + "]" + Environment.NewLine + "request:" + Environment.NewLine + request.Payload + "response:" + Environment.NewLine + response + Environment.NewLine);

                if (response != null)
                {
                    var errorCode = Serialization<Response>.FromJson(response).ErrorCode;
                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode, "PrivacyProtection");
                        return;
                    }
                    var result = Serialization<Response>.FromJson(response).Payload;

                    if (result != null)
                    {
                        var PrivacyProtectionRes = JsonConvert.DeserializeObject<Model.PrivacyProtection.PrivacyProtectionResponse>(result);

                        if (PrivacyProtectionRes != null && PrivacyProtectionRes.SettingList != null)
                        {
                            // Each setting defaults to 0, so a key missing from the reply is
                            // reported as if its value were 0 rather than left out.
                            int PrivacyProtectionSupported = 0;
                            int PrivacyProtectionStatus = 0;
                            int AntiPeepingStatus = 0;
                            int PrivacyAlertStatus = 0;
                            int ScreenBlurStatus = 0;
                            int PrivacyAlertSnooze = 0;
                            int PrivateLoginStatus = 0;

                            // If a key appears more than once, the last occurrence wins; unknown
                            // keys fall through the switch and are ignored.
                            foreach (var item in PrivacyProtectionRes.SettingList)
                            {
                                switch (item.Key)
                                {
                                    case "PrivacyProtectionSupported":
                                        PrivacyProtectionSupported = item.Value;
                                        break;
                                    case "PrivacyProtectionStatus":
                                        PrivacyProtectionStatus = item.Value;
                                        break;
                                    case "AntiPeepingStatus":
                                        AntiPeepingStatus = item.Value;
                                        break;
                                    case "PrivacyAlertStatus":
                                        PrivacyAlertStatus = item.Value;
                                        break;
                                    case "ScreenBlurStatus":
                                        ScreenBlurStatus = item.Value;
                                        break;
                                    case "PrivacyAlertSnooze":
                                        PrivacyAlertSnooze = item.Value;
                                        break;
                                    case "PrivateLoginStatus":
                                        PrivateLoginStatus = item.Value;
                                        break;
                                }
                            }

                            // A support value other than exactly 1 writes nothing. When it is 1,
                            // all six keys are written: most as On/Off text, AntiPeepingStatus and
                            // PrivateLoginStatus through AddItemForVanNBaiying, and the rest
                            // directly.
                            if (PrivacyProtectionSupported == 1)
                            {
                                _settingsDictionary.Add("Features.HardwareSettings.PrivacyProtection.PrivacyProtectionStatus", GetIntValueState(PrivacyProtectionStatus, "On", "Off"));
                                AddItemForVanNBaiying("Features.HardwareSettings.PrivacyProtection.AntiPeepingStatus", GetIntValueState(AntiPeepingStatus, "On", "Off"));
                                _settingsDictionary.Add("Features.HardwareSettings.PrivacyProtection.PrivacyAlertStatus", GetIntValueState(PrivacyAlertStatus, "On", "Off"));
                                _settingsDictionary.Add("Features.HardwareSettings.PrivacyProtection.ScreenBlurStatus", GetIntValueState(ScreenBlurStatus, "On", "Off"));
                                // The snooze value is written as its raw number rather than mapped
                                // to On/Off.
                                _settingsDictionary.Add("Features.HardwareSettings.PrivacyProtection.PrivacyAlertSnooze", PrivacyAlertSnooze.ToString());
                                AddItemForVanNBaiying("Features.HardwareSettings.PrivacyProtection.PrivateLoginStatus", GetIntValueState(PrivateLoginStatus, "On", "Off"));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // As in the other collectors, the exception is logged and swallowed, so entries
                // added before the failure remain.
                LogUtil.Logger.Info("PrivacyProtection Exception: " + ex.Message);
            }
        }
    }
}
