/*
 * Queries a local service over RPC for Dolby audio, microphone and keyboard (backlight, Fn lock,
 * top row) settings and records them as dotted feature keys holding "On"/"Off" or raw values. Each
 * method follows the same path: it builds a Request, sends its JSON through the shared _rpcClient,
 * logs the request and response, and returns early after UpdateCancelLabel when
 * IsServiceRPCNotAavailable accepts the response's error code. Otherwise it deserializes the
 * payload and adds entries to the shared _settingsDictionary, or, for backlight, through
 * AddItemForVanNBaiying. Dolby makes two calls in order, and asks for profile state only after the
 * capability reply says Dolby is supported. Every method catches all exceptions and logs only the
 * message, so entries added before a throw stay in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evritra.Modern.Contracts.Keyboard;
using Evritra.Multimedia.PayloadTypes;
using Evritra.Multimedia.PayloadTypes.Camera;
using Evritra.Multimedia.PayloadTypes.Dolby;
using Evritra.Multimedia.PayloadTypes.Microphone;
using GarneVel;
using Evritra.VantageService.Utilities.LogUtil;
using Newtonsoft.Json;
using Environment=System.Environment;


namespace DeviceSettingsHeartbeatAddin
{
    public partial class HeartBeatMetrics
    {
        /// <summary>
        /// Makes a capability call, then a state call only if the first one confirms Dolby support.
        /// It maps the state keys IsAudioProfileEnabled, VoIPStatus, EntertainmentStatus and
        /// ECourseStatus to "On"/"Off" and copies CurrentAudioProfile as it is.
        /// </summary>
        private static void DolbySettings()
        {
            try
            {
                // The same request, holding one setting list with APIFirst=True, is serialized as
                // the payload of both the capability call and the state call.
                Evritra.Multimedia.PayloadTypes.Setting setting = new Evritra.Multimedia.PayloadTypes.Setting
                {
                    Key = "APIFirst",
                    Value = "True",
                };
                var settingList = new Evritra.Multimedia.PayloadTypes.SettingList();
                settingList.Setting.Add(setting);
                AudioProfileStateRequest dolbyRequest = new AudioProfileStateRequest();
                dolbyRequest.SettingList.Add(settingList);
                // Stays false on a null response, a null payload, an empty capability list or a
                // missing IsDolbyAudioProfile item, and in each of those cases the state call
                // below is skipped.
                var isDolbySupport = false;
                Request request = new Request
                {
                    Contract = "SystemManagement.AudioProfile",
                    Command = "Get-Capability",
                    Payload = JsonConvert.SerializeObject(dolbyRequest)
                };
                var res = _rpcClient.MakeRequest(request.ToJson());
                LogUtil.Logger.Info("Response for [" + request.Contract + "]: [" + request.Command + "]" + System.Environment.NewLine +
                                             "request:" + Environment.NewLine + request.Payload + "response:" + Environment.NewLine +
                                             res + Environment.NewLine);
                if (res != null)
                {
                    // The response JSON is parsed twice, here for ErrorCode and below for Payload.
                    // When the error code means the service is unavailable, the cancel label is
                    // set under "DolbySettings" and nothing is recorded.
                    var dolbyErrorCode = Serialization<Response>.FromJson(res).ErrorCode;
                    if (IsServiceRPCNotAavailable(dolbyErrorCode))
                    {
                        UpdateCancelLabel(dolbyErrorCode, "DolbySettings");
                        return;
                    }
                    var payload = Serialization<Response>.FromJson(res).Payload;
                    if (payload != null)
                    {
                        var dolbyResult = JsonConvert.DeserializeObject<Evritra.Multimedia.PayloadTypes.CapabilityResponse>(payload);
                        // A null dolbyResult makes the left side a null int?, so the comparison is
                        // false and no capability is read. Only the first capability list is
                        // examined.
                        if (dolbyResult?.CapabilityList.Count > 0 && dolbyResult.CapabilityList[0].Capability != null)
                        {
                            Evritra.Multimedia.PayloadTypes.Capability isDolbySupportItem = dolbyResult.CapabilityList[0].Capability.Find(i => i.Key == "IsDolbyAudioProfile");
                            // ToLower makes the match case-insensitive, so "TRUE" or "True" also
                            // enables the state call.
                            if (isDolbySupportItem != null && isDolbySupportItem.Value.ToLower() == "true")
                            {
                                isDolbySupport = true;
                            }
                        }
                    }
                }
                // Reached with isDolbySupport still false when the capability call failed in any
                // way, so the method ends without adding a Dolby key.
                if (isDolbySupport)
                {
                    request = new Request
                    {
                        Contract = "SystemManagement.AudioProfile",
                        Command = "Get-AudioProfileState",
                        Payload = JsonConvert.SerializeObject(dolbyRequest)
                    };
                    res = _rpcClient.MakeRequest(request.ToJson());
                    LogUtil.Logger.Info("Response for [" + request.Contract + "]: [" + request.Command + "]" + System.Environment.NewLine +
                                              "request:" + Environment.NewLine + request.Payload + "response:" + Environment.NewLine +
                                              res + Environment.NewLine);
                    if (res != null)
                    {
                        // Same unavailable-service check as for the capability call, under the
                        // same "DolbySettings" label.
                        var dolbyErrorCode = Serialization<Response>.FromJson(res).ErrorCode;
                        if (IsServiceRPCNotAavailable(dolbyErrorCode))
                        {
                            UpdateCancelLabel(dolbyErrorCode, "DolbySettings");
                            return;
                        }
                        var payload = Serialization<Response>.FromJson(res).Payload;
                        if (payload != null)
                        {
                            var dolbyResult = JsonConvert.DeserializeObject<AudioProfileStateResponse>(payload);
                            // The null-conditional gives false for a null result. Only the first
                            // setting list in the state reply is read.
                            if (dolbyResult?.SettingList.Count > 0)
                            {
                                if (dolbyResult.SettingList[0].Setting != null)
                                {
                                    foreach (Evritra.Multimedia.PayloadTypes.Setting s in dolbyResult.SettingList[0].Setting)
                                    {
                                        // Each key test below is independent, so one setting can
                                        // add at most one entry. Keys are matched by the ordinal
                                        // ignore-case helper, and values by the culture
                                        // ignore-case helper.
                                        if (EqualOrdinalIgnoreCase(s.Key, "IsAudioProfileEnabled"))
                                        {
                                            // Starts at "Off", so any value the helper does not
                                            // match to "true" is recorded as "Off", for example
                                            // "false", "0" or an empty string.
                                            string isDolbyEnable = "Off";
                                            if (EqualCultureIgnoreCase(s.Value, "true"))
                                            {
                                                isDolbyEnable = "On";
                                            }
                                            _settingsDictionary.Add($"Features.HardwareSettings.DisplayCameraAudio.DolbySettings.EnableToggleButton", isDolbyEnable);
                                        }
                                        // The profile name is stored raw. It is skipped only when
                                        // the value matches "error".
                                        if (EqualOrdinalIgnoreCase(s.Key, "CurrentAudioProfile") && !EqualCultureIgnoreCase(s.Value, "error"))
                                        {
                                            _settingsDictionary.Add($"Features.HardwareSettings.DisplayCameraAudio.DolbySettings.Profile", s.Value);
                                        }
                                        if (EqualOrdinalIgnoreCase(s.Key, "VoIPStatus"))
                                        {
                                            string VoIPStatus = "Off";
                                            if (EqualCultureIgnoreCase(s.Value, "true"))
                                            {
                                                VoIPStatus = "On";
                                            }
                                            _settingsDictionary.Add($"Features.HardwareSettings.DisplayCameraAudio.DolbySettings.VoIPStatus", VoIPStatus);
                                        }
                                        // The "NotSupport" exclusion uses a case-sensitive !=, so
                                        // "notsupport" is not excluded and is recorded as "Off".
                                        if (EqualOrdinalIgnoreCase(s.Key, "EntertainmentStatus") && s.Value != "NotSupport")
                                        {
                                            string EntertainmentStatus = "Off";
                                            if (EqualCultureIgnoreCase(s.Value, "true"))
                                            {
                                                EntertainmentStatus = "On";
                                            }
                                            _settingsDictionary.Add($"Features.HardwareSettings.DisplayCameraAudio.DolbySettings.EntertainmentStatus", EntertainmentStatus);
                                        }
                                        // ECourseStatus is skipped both for "error" (matched
                                        // ignoring case) and for exactly "NotSupport". Any other
                                        // value that is not "true" becomes "Off".
                                        if (EqualOrdinalIgnoreCase(s.Key, "ECourseStatus") && !EqualCultureIgnoreCase(s.Value, "error") && s.Value != "NotSupport")
                                        {
                                            string ECourseStatus = "Off";
                                            if (EqualCultureIgnoreCase(s.Value, "true"))
                                            {
                                                ECourseStatus = "On";
                                            }
                                            _settingsDictionary.Add($"Features.HardwareSettings.DisplayCameraAudio.DolbySettings.ECourseStatus", ECourseStatus);
                                        }
                                    }
                                }
                                // Logged once the first setting list exists, even when its Setting
                                // is null and no entry was added.
                                LogUtil.Logger.Info($"Dolby: Deserialize success");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure ends up here, whether from RPC, deserialization or an Add. Only the
                // message is logged, and nothing is rethrown.
                LogUtil.Logger.Info("DolbySettings Exception: " + e.Message);
            }

        }

        /// <summary>
        /// Makes one Get-MicrophoneSettings call with an empty payload and maps keys from the first
        /// setting list. Each toggle key is recorded only when its value is one of the two codes it
        /// expects.
        /// </summary>
        private static void MicrophoneSettings()
        {
            try
            {
                Request request = new Request
                {
                    Contract = "SystemManagement.Audio",
                    Command = "Get-MicrophoneSettings",
                    Payload = ""
                };
                var res = _rpcClient.MakeRequest(request.ToJson());
                LogUtil.Logger.Info("Response for [" + request.Contract + "]: [" + request.Command + "]" + System.Environment.NewLine +
                                             "request:" + Environment.NewLine + request.Payload + "response:" + Environment.NewLine +
                                             res + Environment.NewLine);
                if (res != null)
                {
                    // If the service is unavailable, the cancel label is set under
                    // "MicrophoneSettings" and the method returns before any entry is added.
                    var microphoneErrorCode = Serialization<Response>.FromJson(res).ErrorCode;
                    if (IsServiceRPCNotAavailable(microphoneErrorCode))
                    {
                        UpdateCancelLabel(microphoneErrorCode, "MicrophoneSettings");
                        return;
                    }
                    var payload = Serialization<Response>.FromJson(res).Payload;
                    if (payload != null)
                    {
                        var micResult = JsonConvert.DeserializeObject<MicrophoneSettingsResponse>(payload);

                        if (micResult != null)
                        {
                            // An empty or missing setting list adds nothing and skips the success
                            // log.
                            if (micResult.SettingList != null && micResult.SettingList.Count > 0)
                            {
                                if(micResult.SettingList[0].Setting != null)
                                {
                                    foreach (Evritra.Multimedia.PayloadTypes.Setting s in micResult.SettingList[0].Setting)
                                    {
                                        // The mode name is copied raw, unless it matches
                                        // "NotSupported" ignoring case.
                                        if(EqualOrdinalIgnoreCase(s.Key, "CurrentMode") && !EqualOrdinalIgnoreCase(s.Value, "NotSupported"))
                                        {
                                            _settingsDictionary.Add($"Features.HardwareSettings.DisplayCameraAudio.MicrophoneSettings.OptimizedMode", s.Value);
                                        }
                                        if (EqualOrdinalIgnoreCase(s.Key, "Microphone-KeyboardNoiseSuppression"))
                                        {
                                            // An empty string means "no recognised value". Only an
                                            // exact "1" gives On and an exact "0" gives Off, so a
                                            // value such as "2" or " 1" adds no entry.
                                            string isKeyboardNoiseSuppressionOn = string.Empty;
                                            if (s.Value == "1")
                                            {
                                                isKeyboardNoiseSuppressionOn = "On";
                                            }
                                            if (s.Value == "0")
                                            {
                                                isKeyboardNoiseSuppressionOn = "Off";
                                            }
                                            if (isKeyboardNoiseSuppressionOn != string.Empty)
                                            {
                                                _settingsDictionary.Add($"Features.HardwareSettings.DisplayCameraAudio.MicrophoneSettings.SuppressKeyboardNoiseToggleButton", isKeyboardNoiseSuppressionOn);
                                            }
                                        }
                                        if (EqualOrdinalIgnoreCase(s.Key, "Microphone-VoiceEffect"))
                                        {
                                            string voiceEffectNoise = string.Empty;
                                            // Voice effect uses different codes from the other
                                            // toggles: "2" means On and "1" means Off. A value of
                                            // "0" therefore adds nothing.
                                            if (s.Value == "2")
                                            {
                                                voiceEffectNoise = "On";
                                            }
                                            else if (s.Value == "1")
                                            {
                                                voiceEffectNoise = "Off";
                                            }
                                            if (voiceEffectNoise != string.Empty)
                                            {
                                                _settingsDictionary.Add($"Features.HardwareSettings.DisplayCameraAudio.MicrophoneSettings.VoiceEffectToggleButton", voiceEffectNoise);
                                            }
                                        }
                                        if (EqualOrdinalIgnoreCase(s.Key, "Microphone-AutomaticAudioOptimization"))
                                        {
                                            string autoAudioOpt = string.Empty;
                                            // Same exact-string mapping as keyboard noise
                                            // suppression, "1" to On and "0" to Off. Any other
                                            // value is dropped.
                                            if (s.Value == "1")
                                            {
                                                autoAudioOpt = "On";
                                            }
                                            else if (s.Value == "0")
                                            {
                                                autoAudioOpt = "Off";
                                            }
                                            if (autoAudioOpt != string.Empty)
                                            {
                                                _settingsDictionary.Add($"Features.HardwareSettings.DisplayCameraAudio.MicrophoneSettings.AutoAudioOptToggleButton", autoAudioOpt);
                                            }
                                        }
                                        if (EqualOrdinalIgnoreCase(s.Key, "Microphone-DeviceFriendlyName"))
                                        {
                                            // A null name is stored as "Unknown". An empty string
                                            // is stored as it is.
                                            var microphoneDeviceName = s.Value ?? "Unknown";
                                            _settingsDictionary.Add($"Features.HardwareSettings.DisplayCameraAudio.MicrophoneSettings.DefaultMicrophoneName", microphoneDeviceName);
                                        }
                                    }
                                    // Logged only when the first list had a non-null Setting
                                    // collection, whether or not any key matched.
                                    LogUtil.Logger.Info($"Microphone: Deserialize success");
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // The message is the only thing logged. Entries added before the exception stay in
                // _settingsDictionary.
                LogUtil.Logger.Info("MicrophoneSettings Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Reads the keyboard backlight item list. It records the level type, and then mode,
        /// reserve and auto-dim, only when the max level parses to a BacklightMaxLevelType other
        /// than NoCapability. Entries go through AddItemForVanNBaiying, not straight into the
        /// dictionary.
        /// </summary>
        private static void KeyboardBacklight()
        {
            try
            {
                Request request = new Request
                {
                    Contract = KeyboardContractConstants.Get.ContractName,
                    Command = KeyboardContractConstants.Get.CommandNameGetBacklight,
                    Payload = ""
                };
                var res = _rpcClient.MakeRequest(request.ToJson());
                LogUtil.Logger.Info("Response for [" + request.Contract + "]: [" + request.Command + "]" + System.Environment.NewLine +
                                             "request:" + Environment.NewLine + request.Payload + "response:" + Environment.NewLine +
                                             res + Environment.NewLine);
                if (res != null)
                {
                    // If the service is unavailable, the cancel label is set under
                    // "KeyboardBacklight" and the method returns with nothing recorded.
                    var backlightErrorCode = Serialization<Response>.FromJson(res).ErrorCode;
                    if (IsServiceRPCNotAavailable(backlightErrorCode))
                    {
                        UpdateCancelLabel(backlightErrorCode, "KeyboardBacklight");
                        return;
                    }
                    var payload = Serialization<Response>.FromJson(res).Payload;
                    if (payload != null)
                    {
                        var result = JsonConvert.DeserializeObject<KeyboardSettingsResponse>(payload);

                        // The null-conditional chain turns a null result, List or Items into a
                        // null setting. In that case nothing is recorded and no success is logged.
                        var setting = result?.List?.Items?.FirstOrDefault(i => i.key == KeyboardContractConstants.Get.ValueKeyboardBacklightLevel);
                        if (setting != null)
                        {
                            var maxLevel = BacklightMaxLevelType.NoCapability;
                            // Short-circuit order matters: when the parse fails, the out value is
                            // not compared. Enum.TryParse also accepts numeric strings, so "7"
                            // parses even if no member has that value and is recorded as "7".
                            if (Enum.TryParse(setting.value, out maxLevel) && maxLevel != BacklightMaxLevelType.NoCapability)
                            {
                                AddItemForVanNBaiying($"Features.HardwareSettings.Input.KeyboardBacklight.LevelType", maxLevel.ToString());

                                // A non-null setting means result, List and Items were all
                                // non-null, so direct access is possible here.
                                var settingValue = result.List.Items.FirstOrDefault(i => i.key == KeyboardContractConstants.Get.ValueKeyboardBacklightStatus);
                                if (settingValue != null)
                                {
                                    BacklightLevelType value = BacklightLevelType.Off;
                                    var stateValue = settingValue.value;
                                    // The mode is recorded only when the status parses. A numeric
                                    // string matching a member is stored by its member name, for
                                    // example the value of Off is stored as "Off".
                                    if (Enum.TryParse(settingValue.value, out value))
                                    {
                                        stateValue = value.ToString();
                                        AddItemForVanNBaiying($"Features.HardwareSettings.Input.KeyboardBacklight.Mode", stateValue);
                                    }
                                }

                                settingValue = result.List.Items.FirstOrDefault(i => i.key == "KeyboardBacklightReserve");
                                // Reserve and auto-dim use literal keys, not constants. They are
                                // recorded raw unless the value equals "NoCapability" ignoring
                                // case under the invariant culture.
                                if (settingValue != null && !settingValue.value.Equals("NoCapability", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    AddItemForVanNBaiying($"Features.HardwareSettings.Input.KeyboardBacklight.Reserve", settingValue.value);
                                }

                                settingValue = result.List.Items.FirstOrDefault(i => i.key == "KeyboardBacklightAutoDimStatus");
                                if (settingValue != null && !settingValue.value.Equals("NoCapability", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    AddItemForVanNBaiying($"Features.HardwareSettings.Input.KeyboardBacklight.AutoDimStatus", settingValue.value);
                                }
                            }

                            // Logged whenever the max-level item exists, including when it was
                            // NoCapability and nothing was added.
                            LogUtil.Logger.Info($"backlight: Deserialize success");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only the exception message is logged. Entries already added through
                // AddItemForVanNBaiying remain.
                LogUtil.Logger.Info("KeyboardBacklight Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Reads the Fn lock status item. GetStateValue turns its value into a state string using
        /// "On" and "Off", and the result is stored under FnLock.Mode only when it is non-empty.
        /// </summary>
        private static void IdeaFnLock()
        {
            try
            {
                Request request = new Request
                {
                    Contract = KeyboardContractConstants.Get.ContractName,
                    Command = KeyboardContractConstants.Get.CommandNameGetFnLockStatus,
                    Payload = ""
                };
                var res = _rpcClient.MakeRequest(request.ToJson());
                LogUtil.Logger.Info("Response for [" + request.Contract + "]: [" + request.Command + "]" + System.Environment.NewLine +
                                             "request:" + Environment.NewLine + request.Payload + "response:" + Environment.NewLine +
                                             res + Environment.NewLine);
                if (res != null)
                {
                    // If the service is unavailable, the cancel label is set under "IdeaFnLock"
                    // and the method returns before any entry is added.
                    var fnlockErrorCode = Serialization<Response>.FromJson(res).ErrorCode;
                    if (IsServiceRPCNotAavailable(fnlockErrorCode))
                    {
                        UpdateCancelLabel(fnlockErrorCode, "IdeaFnLock");
                        return;
                    }
                    var payload = Serialization<Response>.FromJson(res).Payload;
                    if (payload != null)
                    {
                        var result = JsonConvert.DeserializeObject<KeyboardSettingsResponse>(payload);
                        // Explicit null checks stand in for the null-conditional chain used for
                        // backlight. A reply missing any level adds nothing and skips the log.
                        if (result != null && result.List != null && result.List.Items != null)
                        {
                            var setting = result.List.Items.FirstOrDefault(i => i.key == KeyboardContractConstants.Get.ValueFnLockStatus);
                            if (setting != null)
                            {
                                // The raw value is passed as both of the first two arguments. If
                                // the helper returns null or empty, no entry is added.
                                string stateValue = GetStateValue(setting.value, setting.value, "On", "Off");
                                if (!string.IsNullOrEmpty(stateValue))
                                {
                                    _settingsDictionary.Add($"Features.HardwareSettings.Input.FnLock.Mode", stateValue);
                                }
                            }
                            // Logged whenever the item list exists, even if the Fn lock key was
                            // absent.
                            LogUtil.Logger.Info($"FnLock: Deserialize success");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("IdeaFnLock Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Reads the prime-key item from the keyboard contract. Its value is stored raw under
        /// KeyboardTopRow.Mode, but only when that item's own errorCode is 0.
        /// </summary>
        private static void IdeaKeyboardTopRow()
        {
            try
            {
                Request request = new Request
                {
                    Contract = KeyboardContractConstants.Get.ContractName,
                    Command = KeyboardContractConstants.Get.CommandNameGetPrimeKey,
                    Payload = ""
                };
                var res = _rpcClient.MakeRequest(request.ToJson());
                LogUtil.Logger.Info("Response for [" + request.Contract + "]: [" + request.Command + "]" + System.Environment.NewLine +
                                             "request:" + Environment.NewLine + request.Payload + "response:" + Environment.NewLine +
                                             res + Environment.NewLine);
                if (res != null)
                {
                    // If the service is unavailable, the cancel label is set under
                    // "IdeaKeyboardTopRow" and the method returns.
                    var topRowErrorCode = Serialization<Response>.FromJson(res).ErrorCode;
                    if (IsServiceRPCNotAavailable(topRowErrorCode))
                    {
                        UpdateCancelLabel(topRowErrorCode, "IdeaKeyboardTopRow");
                        return;
                    }
                    var payload = Serialization<Response>.FromJson(res).Payload;
                    if (payload != null)
                    {
                        var result = JsonConvert.DeserializeObject<KeyboardSettingsResponse>(payload);
                        if (result != null && result.List != null && result.List.Items != null)
                        {
                            var setting = result.List.Items.FirstOrDefault(i => i.key == KeyboardContractConstants.Get.ValuePrimeKey);
                            if (setting != null)
                            {
                                // The per-item errorCode is separate from the response-level code
                                // checked above. A nonzero item code drops the value even though
                                // the call itself succeeded.
                                if (setting.errorCode == 0)
                                {
                                    _settingsDictionary.Add($"Features.HardwareSettings.Input.KeyboardTopRow.Mode", setting.value);
                                }
                            }
                            // Logged whenever the item list exists, whether or not the prime key
                            // was found or recorded.
                            LogUtil.Logger.Info($"PrimeKey: Deserialize success");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is logged, and the exception does not reach the caller.
                LogUtil.Logger.Info("IdeaKeyboardTopRow Exception: " + e.Message);
            }
        }
    }
}
