/*
 * Gathers keyboard, intelligent sensing, intelligent cooling and active protection settings and
 * records each as a string entry in the shared static _settingsDictionary, keyed by a dotted
 * feature path. Four of the five methods send JSON requests through the shared _rpcClient, log the
 * whole exchange, and stop through UpdateCancelLabel when IsServiceRPCNotAavailable accepts the
 * returned error code. Otherwise they read the Payload out of the response envelope, turn it into
 * a contract type with Json.NET and map the keys they know onto metric names. IntelligentCoolingEx
 * reads the current user's registry instead. Each method catches every exception and logs only its
 * message, so entries already added before a failure stay in the dictionary.
 */
namespace DeviceSettingsHeartbeatAddin
{
    using HeartbeatMetrics.Model.ThinkKBDManager;
    using Evritra.Modern.Contracts.SmartSense;
    using Evritra.VantageService.Utilities.LogUtil;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    public partial class HeartBeatMetrics
    {
        /// <summary>
        /// Get the setting states of the keyboard manager
        /// </summary>
        private static void ThinkKBDManagerFunction()
        {
            // The whole body runs inside this try. An exception from either request, a JSON parse
            // or a dictionary insert ends the method at the catch below, and nothing after the
            // failing step is recorded.
            try
            {
                // These capability flags start false and change only when the capability reply
                // lists the matching item. A null reply, a null payload or a missing item list
                // leaves them false, and the settings loop below then records nothing for that
                // feature.
                bool hasPrimaryFunctionState = false;
                bool hasUserDefinedKey = false;
                bool hasFnStickKeyState = false;
                bool hasFnLockState = false;
                bool hasFnCtrlSwapState = false;
                bool hasKeyboardMap = false;

                // The capability query carries an empty payload. Only the contract and command
                // names select what the service returns.
                HeartBeatMetrics.Request _kbdCapabilityRequest = new HeartBeatMetrics.Request
                {
                    Contract = KBDManagerContractConstants.Get.ContractName,
                    Command = KBDManagerContractConstants.Get.CommandNameGetCapabilities,
                    Payload = ""
                };

                // MakeRequest returns the raw JSON envelope as a string. A null result skips all
                // capability parsing but does not stop the second request.
                String responseString = _rpcClient.MakeRequest(_kbdCapabilityRequest.ToJson());
                // Logs the request payload and the raw response together at Info level, so a
                // missing metric can be traced to the exact service reply.
                LogUtil.Logger.Info("Response for [" + _kbdCapabilityRequest.Contract + "]: [" + _kbdCapabilityRequest.Command + "]" + Environment.NewLine + "request:" + Environment.NewLine + _kbdCapabilityRequest.Payload + "response:" + Environment.NewLine + responseString + Environment.NewLine);
                if (responseString != null)
                {
                    // The envelope is parsed first only to read ErrorCode. The payload is taken
                    // from a second parse of the same string just below.
                    int errorcode = HeartBeatMetrics.Serialization<HeartBeatMetrics.Response>.FromJson(responseString).ErrorCode;
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        // UpdateCancelLabel gets the error code and this method's name through
                        // reflection. The early return means the settings request further down is
                        // never sent when the capability call reports the service as unavailable.
                        UpdateCancelLabel(errorcode, MethodInfo.GetCurrentMethod().Name);
                        return;
                    }

                    string payloadString = HeartBeatMetrics.Serialization<HeartBeatMetrics.Response>.FromJson(responseString).Payload;
                    if (payloadString != null)
                    {
                        // The payload is a JSON string nested inside the envelope, so it needs its
                        // own deserialization into the keyboard capability model.
                        HeartbeatMetrics.Model.ThinkKBDManager.CapabilityResponse capabilityResponse = JsonConvert.DeserializeObject<HeartbeatMetrics.Model.ThinkKBDManager.CapabilityResponse>(payloadString);
                        // Any null link in response, List or Items skips every flag assignment,
                        // which leaves all of them false.
                        if (capabilityResponse != null && capabilityResponse.List != null && capabilityResponse.List.Items != null)
                        {
                            // ThinkKBDManager_ExistItem is asked once per feature constant against
                            // the same item list. Each result decides whether the matching setting
                            // is reported later.
                            hasPrimaryFunctionState = ThinkKBDManager_ExistItem(capabilityResponse.List.Items, KBDManagerContractConstants.Get.PrimaryFunction);
                            hasUserDefinedKey = ThinkKBDManager_ExistItem(capabilityResponse.List.Items, KBDManagerContractConstants.Get.UserDefinedKey);
                            hasFnStickKeyState = ThinkKBDManager_ExistItem(capabilityResponse.List.Items, KBDManagerContractConstants.Get.FnStickKey);
                            hasFnLockState = ThinkKBDManager_ExistItem(capabilityResponse.List.Items, KBDManagerContractConstants.Get.FnLock);
                            hasFnCtrlSwapState = ThinkKBDManager_ExistItem(capabilityResponse.List.Items, KBDManagerContractConstants.Get.FnCtrlSwap);
                            hasKeyboardMap = ThinkKBDManager_ExistItem(capabilityResponse.List.Items, KBDManagerContractConstants.Get.KeyboardMap);
                        }
                    }
                }

                // The variable is reused for the settings query. This request goes out even when
                // the capability reply was null, but in that case no setting passes the flag
                // checks.
                _kbdCapabilityRequest = new HeartBeatMetrics.Request
                {
                    Contract = KBDManagerContractConstants.Get.ContractName,
                    Command = KBDManagerContractConstants.Get.CommandNameGetKBDManagerSettings,
                    Payload = ""
                };

                // Second round trip, handled exactly like the first: log, error-code check, then
                // payload extraction.
                responseString = _rpcClient.MakeRequest(_kbdCapabilityRequest.ToJson());
                LogUtil.Logger.Info("Response for [" + _kbdCapabilityRequest.Contract + "]: [" + _kbdCapabilityRequest.Command + "]" + Environment.NewLine + "request:" + Environment.NewLine + _kbdCapabilityRequest.Payload + "response:" + Environment.NewLine + responseString + Environment.NewLine);
                if (responseString != null)
                {
                    int errorcode = HeartBeatMetrics.Serialization<HeartBeatMetrics.Response>.FromJson(responseString).ErrorCode;
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateCancelLabel(errorcode, MethodInfo.GetCurrentMethod().Name);
                        return;
                    }

                    string payloadString = HeartBeatMetrics.Serialization<HeartBeatMetrics.Response>.FromJson(responseString).Payload;
                    if (payloadString != null)
                    {
                        // The settings payload carries two independent lists: List holds plain
                        // key/value settings and UDKTypeList holds user-defined key entries. The
                        // two are handled in separate blocks.
                        SettingsResponse settingsResponse = JsonConvert.DeserializeObject<SettingsResponse>(payloadString);
                        if (settingsResponse != null && settingsResponse.List != null && settingsResponse.List.Items != null)
                        {
                            // A setting is recorded only if its key matches one of the constants
                            // below and the matching capability flag is true. Keys that match
                            // nothing are ignored.
                            foreach (HeartbeatMetrics.Model.ThinkKBDManager.Setting setting in settingsResponse.List.Items)
                            {
                                if (setting.key == KBDManagerContractConstants.Get.PrimaryFunction)
                                {
                                    if (hasPrimaryFunctionState)
                                    {
                                        // The primary function state becomes one of two labels. A
                                        // value equal to the Select constant gives
                                        // "F1F12Function", and any other value, including one that
                                        // only differs in letter case, gives "IconFunction".
                                        _settingsDictionary.Add("Features.HardwareSettings.Input.KeyboardTopRow.PrimaryFunctionStatus", setting.value.Equals(KBDManagerContractConstants.Get.Select) ? "F1F12Function" : "IconFunction");
                                    }
                                }
                                else if (setting.key == KBDManagerContractConstants.Get.FnStickKey)
                                {
                                    if (hasFnStickKeyState)
                                    {
                                        // The raw value is passed twice, together with the "On"
                                        // and "Off" labels, and GetStateValue's result is stored
                                        // as-is. The same call pattern is used for every toggle in
                                        // this file.
                                        string valueLocalized = GetStateValue(setting.value, setting.value, "On", "Off");
                                        _settingsDictionary.Add("Features.HardwareSettings.Input.KeyboardTopRow.StickyStatus", valueLocalized);
                                    }
                                }
                                else if (setting.key == KBDManagerContractConstants.Get.FnLock)
                                {
                                    if (hasFnLockState)
                                    {
                                        string valueLocalized = GetStateValue(setting.value, setting.value, "On", "Off");
                                        _settingsDictionary.Add("Features.HardwareSettings.Input.FnLock.Mode", valueLocalized);
                                    }
                                }
                                else if (setting.key == KBDManagerContractConstants.Get.FnCtrlSwap)
                                {
                                    if (hasFnCtrlSwapState)
                                    {
                                        string valueLocalized = GetStateValue(setting.value, setting.value, "On", "Off");
                                        _settingsDictionary.Add("Features.HardwareSettings.Input.FnKeyAndCtrlKeySwap.FnCtrlKeySwapStatus", valueLocalized);
                                    }
                                }
                            }

                            // This is logged whenever the item list was present, even if no key
                            // matched and nothing was recorded.
                            LogUtil.Logger.Info("ThinkKBDManager: Deserialize success");
                        }

                        // The user-defined key block runs only when UDKTypeList and its Items
                        // exist and the capability reply listed the user-defined key item.
                        if (settingsResponse != null && settingsResponse.UDKTypeList != null && settingsResponse.UDKTypeList.Items != null && hasUserDefinedKey)
                        {
                            string valueLocalized = string.Empty;
                            // The four slots start as NONE. A slot that no entry fills is still
                            // written out as "NONE" below.
                            UserDefinedKeyOptionEnum DefaultUDK = UserDefinedKeyOptionEnum.NONE;
                            UserDefinedKeyOptionEnum AdvanceUDK_CTRL = UserDefinedKeyOptionEnum.NONE;
                            UserDefinedKeyOptionEnum AdvanceUDK_Shift = UserDefinedKeyOptionEnum.NONE;
                            UserDefinedKeyOptionEnum AdvanceUDK_ALT = UserDefinedKeyOptionEnum.NONE;

                            foreach (UDKType type in settingsResponse.UDKTypeList.Items)
                            {
                                // Each entry starts with the default type and action NONE. An
                                // entry whose settings list is empty therefore overwrites
                                // DefaultUDK with NONE.
                                UserDefinedKeyTypeEnum UDK_TYPE_VALUE = UserDefinedKeyTypeEnum.USER_DEFINED_KEY;
                                UserDefinedKeyOptionEnum UDK_ACTIONTYPE_VALUE = UserDefinedKeyOptionEnum.NONE;

                                // Only the first element of UDKSettingsList is read. A null
                                // UDKSettingsList throws here, and the outer catch then ends the
                                // method before any of the four keys below is added.
                                if (type.UDKSettingsList.Count != 0 && type.UDKSettingsList[0].Items != null)
                                {
                                    foreach (HeartbeatMetrics.Model.ThinkKBDManager.Setting setting in type.UDKSettingsList[0].Items)
                                    {
                                        if (setting.key == KBDManagerContractConstants.Get.UserDefinedKeyType)
                                        {
                                            int value = 0;
                                            // If TryParse fails, value is 0, so unparsable text
                                            // becomes the enum value with underlying 0.
                                            int.TryParse(setting.value, out value);
                                            UDK_TYPE_VALUE = (UserDefinedKeyTypeEnum)value;
                                        }

                                        if (setting.key == KBDManagerContractConstants.Get.UserDefinedKeyActionType)
                                        {
                                            int value = 0;
                                            // Same parse rule for the action type: text that
                                            // cannot be parsed as an integer becomes action value
                                            // 0.
                                            int.TryParse(setting.value, out value);
                                            UDK_ACTIONTYPE_VALUE = (UserDefinedKeyOptionEnum)value;
                                        }
                                    }
                                }

                                // The entry's type picks the slot. Type values outside these four
                                // are dropped, and a later entry of the same type overwrites an
                                // earlier one. For example, two entries typed as the Ctrl variant
                                // leave only the second one's action in AdvanceUDK_CTRL.
                                if (UDK_TYPE_VALUE == UserDefinedKeyTypeEnum.USER_DEFINED_KEY)
                                {
                                    DefaultUDK = UDK_ACTIONTYPE_VALUE;
                                }
                                else if (UDK_TYPE_VALUE == UserDefinedKeyTypeEnum.USER_DEFINED_KEY_CTRL)
                                {
                                    AdvanceUDK_CTRL = UDK_ACTIONTYPE_VALUE;
                                }
                                else if (UDK_TYPE_VALUE == UserDefinedKeyTypeEnum.USER_DEFINED_KEY_SHIFT)
                                {
                                    AdvanceUDK_Shift = UDK_ACTIONTYPE_VALUE;
                                }
                                else if (UDK_TYPE_VALUE == UserDefinedKeyTypeEnum.USER_DEFINED_KEY_ALT)
                                {
                                    AdvanceUDK_ALT = UDK_ACTIONTYPE_VALUE;
                                }
                            }

                            // All four keys are added together, holding the enum names produced by
                            // ToString, once the block has been entered.
                            _settingsDictionary.Add("Features.HardwareSettings.Input.KeyboardUserDefinedKey.DefaultUDK", DefaultUDK.ToString());
                            _settingsDictionary.Add("Features.HardwareSettings.Input.KeyboardUserDefinedKey.AdvancedUDK.CTRL", AdvanceUDK_CTRL.ToString());
                            _settingsDictionary.Add("Features.HardwareSettings.Input.KeyboardUserDefinedKey.AdvancedUDK.SHIFT", AdvanceUDK_Shift.ToString());
                            _settingsDictionary.Add("Features.HardwareSettings.Input.KeyboardUserDefinedKey.AdvancedUDK.ALT", AdvanceUDK_ALT.ToString());
                            LogUtil.Logger.Info("ThinkKBDManager: Deserialize success");
                        }
                    }
                }
            }
            catch (Exception Exp)
            {
                LogUtil.Logger.Info("ThinkKBDManagerFunction Exception: " + Exp.Message);
            }
        }

        /// <summary>
        /// Get the setting states of intelligent sensing
        /// </summary>
        private static void IntelligentSensing()
        {
            try
            {
                // One request fetches every intelligent sensing setting, with an empty payload.
                HeartBeatMetrics.Request _sensingRequest = new HeartBeatMetrics.Request
                {
                    Contract = SmartSenseContractConstants.Get.ContractName,
                    Command = SmartSenseContractConstants.Get.CommandNameGetSmartSenseSetting,
                    Payload = ""
                };
                String responseString = _rpcClient.MakeRequest(_sensingRequest.ToJson());
                LogUtil.Logger.Info("Response for [" + _sensingRequest.Contract + "]: [" + _sensingRequest.Command + "]" + Environment.NewLine + "request:" + Environment.NewLine + _sensingRequest.Payload + "response:" + Environment.NewLine + responseString + Environment.NewLine);
                if (responseString != null)
                {
                    int errorcode = HeartBeatMetrics.Serialization<HeartBeatMetrics.Response>.FromJson(responseString).ErrorCode;
                    // When the error code marks the service as unavailable, the cancel label is
                    // updated with this method's name and nothing is recorded.
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateCancelLabel(errorcode, MethodInfo.GetCurrentMethod().Name);
                        return;
                    }

                    string payloadString = HeartBeatMetrics.Serialization<HeartBeatMetrics.Response>.FromJson(responseString).Payload;
                    if (payloadString != null)
                    {
                        SmartSenseSettingsResponse smartSenseResponse = JsonConvert.DeserializeObject<SmartSenseSettingsResponse>(payloadString);

                        // Only a non-null SettingList is walked. Keys other than the three matched
                        // below are ignored.
                        if (smartSenseResponse != null && smartSenseResponse.SettingList != null)
                        {
                            foreach (SmartSenseSettingsResponse.Setting setting in smartSenseResponse.SettingList)
                            {
                                if (setting.Key == SmartSenseContractConstants.Get.szWalkingMode)
                                {
                                    // The walking mode and browsing mode toggles go through
                                    // GetStateValue with "On" and "Off" labels.
                                    string valueLocalized = GetStateValue(setting.Value, setting.Value, "On", "Off");
                                    _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentSensing.AutoTurnOffDisplayWhenFacedownWalkingToggleButton", valueLocalized);
                                }
                                else if (setting.Key == SmartSenseContractConstants.Get.szBrowsingMode)
                                {
                                    string valueLocalized = GetStateValue(setting.Value, setting.Value, "On", "Off");
                                    _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentSensing.KeepDisplayOnLongerWhenReadingBrowsingToggleButton", valueLocalized);
                                }
                                else if (setting.Key == SmartSenseContractConstants.Get.szBrowsingModeTime)
                                {
                                    // The browsing delay is stored as the raw service string,
                                    // without conversion or units.
                                    _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentSensing.MinsBeforeDisplayDimWhenBrowsingSliderBar", setting.Value);
                                }
                            }

                            // This is logged once the list was walked, whatever number of keys
                            // matched.
                            LogUtil.Logger.Info("Intelligent sensing: Deserialize success");
                        }
                    }

                }
            }
            catch (Exception Exp)
            {
                LogUtil.Logger.Info("IntelligentSensing Exception: " + Exp.Message);
            }
        }

        /// <summary>
        /// Get the setting states of cooling
        /// </summary>
        private static void IntelligentCooling()
        {
            try
            {
                // capability
                short DYTCVersion = 0;
                bool PMDrvInstalled = false;
                bool EMDrvInstalled = false;
                bool ITSSvcRunning = false;
                bool CQLStatus = false;
                bool TIOStatus = false;
                bool FHPStatus = false;
                bool MMCCoolStatus = false;
                bool MMCOptimizedStatus = false;
                bool MMCPerformanceStatus = false;

                // The first request asks the sensing contract for capabilities. Each known key is
                // parsed into the local variable declared above.
                HeartBeatMetrics.Request _capabilityRequest = new HeartBeatMetrics.Request
                {
                    Contract = SmartSenseContractConstants.Get.ContractName,
                    Command = SmartSenseContractConstants.Get.CommnadGetCapabilityes,
                    Payload = ""
                };

                String responseString = _rpcClient.MakeRequest(_capabilityRequest.ToJson());
                LogUtil.Logger.Info("Response for [" + _capabilityRequest.Contract + "]: [" + _capabilityRequest.Command + "]" + Environment.NewLine + "request:" + Environment.NewLine + _capabilityRequest.Payload + "response:" + Environment.NewLine + responseString + Environment.NewLine);
                if (responseString != null)
                {
                    int errorcode = HeartBeatMetrics.Serialization<HeartBeatMetrics.Response>.FromJson(responseString).ErrorCode;
                    // An unavailable service stops the method here, so the settings request below
                    // is not sent.
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateCancelLabel(errorcode, MethodInfo.GetCurrentMethod().Name);
                        return;
                    }

                    string payloadString = HeartBeatMetrics.Serialization<HeartBeatMetrics.Response>.FromJson(responseString).Payload;
                    if (payloadString != null)
                    {
                        // The fully qualified name picks the sensing contract's CapabilityResponse
                        // rather than the keyboard model type with the same simple name.
                        Evritra.Modern.Contracts.SmartSense.CapabilityResponse smartSenseResponse = JsonConvert.DeserializeObject<Evritra.Modern.Contracts.SmartSense.CapabilityResponse>(payloadString);
                        if (smartSenseResponse != null && smartSenseResponse.CapabilityList != null)
                        {
                            foreach (Evritra.Modern.Contracts.SmartSense.Capability capability in smartSenseResponse.CapabilityList)
                            {
                                // DYTCVersion is tested in its own if rather than in the else-if
                                // chain, so it is checked independently of the flag keys.
                                if (capability.Key == "DYTCVersion")
                                {
                                    // TryParse writes 0 or false into its out variable when
                                    // parsing fails. A later malformed entry with the same key
                                    // resets a value parsed earlier.
                                    short.TryParse(capability.Value, out DYTCVersion);
                                }

                                if (capability.Key == "PMDrvInstalled")
                                {
                                    bool.TryParse(capability.Value, out PMDrvInstalled);
                                }
                                else if (capability.Key == "EMDrvInstalled")
                                {
                                    bool.TryParse(capability.Value, out EMDrvInstalled);
                                }
                                else if (capability.Key == "ITSSvcRunning")
                                {
                                    bool.TryParse(capability.Value, out ITSSvcRunning);
                                }
                                else if (capability.Key == "CQL")
                                {
                                    bool.TryParse(capability.Value, out CQLStatus);
                                }
                                else if (capability.Key == "TIO")
                                {
                                    bool.TryParse(capability.Value, out TIOStatus);
                                }
                                else if (capability.Key == "FHP")
                                {
                                    bool.TryParse(capability.Value, out FHPStatus);
                                }
                                else if (capability.Key == "MMCCool")
                                {
                                    bool.TryParse(capability.Value, out MMCCoolStatus);
                                }
                                else if (capability.Key == "MMCOptimized")
                                {
                                    bool.TryParse(capability.Value, out MMCOptimizedStatus);
                                }
                                else if (capability.Key == "MMCPerformance")
                                {
                                    bool.TryParse(capability.Value, out MMCPerformanceStatus);
                                }
                            }

                            LogUtil.Logger.Info("intelligent cooling: Deserialize success");
                        }
                    }
                }

                // The settings request uses a literal command string and is sent whether or not
                // the capability reply arrived.
                _capabilityRequest = new HeartBeatMetrics.Request
                {
                    Contract = SmartSenseContractConstants.Get.ContractName,
                    Command = "Get-IntelligentCoolingSetting",
                    Payload = ""
                };

                responseString = _rpcClient.MakeRequest(_capabilityRequest.ToJson());
                LogUtil.Logger.Info("Response for [" + _capabilityRequest.Contract + "]: [" + _capabilityRequest.Command + "]" + Environment.NewLine + "request:" + Environment.NewLine + _capabilityRequest.Payload + "response:" + Environment.NewLine + responseString + Environment.NewLine);
                if (responseString != null)
                {
                    int errorcode = HeartBeatMetrics.Serialization<HeartBeatMetrics.Response>.FromJson(responseString).ErrorCode;
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateCancelLabel(errorcode, MethodInfo.GetCurrentMethod().Name);
                        return;
                    }

                    string payloadString = HeartBeatMetrics.Serialization<HeartBeatMetrics.Response>.FromJson(responseString).Payload;
                    if (payloadString != null)
                    {
                        SmartSenseSettingsResponse smartSenseResponse = JsonConvert.DeserializeObject<SmartSenseSettingsResponse>(payloadString);

                        // A null response or SettingList skips recording. Keys other than "Auto"
                        // and "MMC" are ignored.
                        if (smartSenseResponse != null && smartSenseResponse.SettingList != null && smartSenseResponse.SettingList != null)
                        {
                            foreach (SmartSenseSettingsResponse.Setting setting in smartSenseResponse.SettingList)
                            {
                                if (setting.Key == "Auto")
                                {
                                    // The automatic cooling state is recorded as the GetStateValue
                                    // result with "On" and "Off" labels.
                                    string valueLocalized = GetStateValue(setting.Value, setting.Value, "On", "Off");
                                    _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentCooling.EnableToggleButton", valueLocalized);
                                }
                                else if (setting.Key == "MMC")
                                {
                                    // The mode is recorded verbatim unless EqualCultureIgnoreCase
                                    // matches it to "Error" or "NoCapability". Either of those
                                    // results leaves the OptimizeMode key out of the dictionary.
                                    if (!EqualCultureIgnoreCase(setting.Value, "Error") &&
                                        !EqualCultureIgnoreCase(setting.Value, "NoCapability")
                                        )
                                    {
                                        _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentCooling.OptimizeMode", setting.Value);
                                    }
                                }

                            }

                            LogUtil.Logger.Info("intelligent cooling: Deserialize success");
                        }
                    }
                }
            }
            catch (Exception Exp)
            {
                LogUtil.Logger.Info("IntelligentCooling Exception: " + Exp.Message);
            }
        }

        /// <summary>
        /// Get the setting states of cooling
        /// </summary>
        private static void IntelligentCoolingEx()
        {
            try
            {
                // When IsNewWindowsOS returns true, nothing is read from the registry and no
                // cooling entries are added here.
                if (IsNewWindowsOS())
                {
                    return;
                }

                RegistryKey regCU = Registry.CurrentUser;
                // OpenSubKey with a single argument opens the key read-only. It returns null when
                // the key does not exist, and then nothing is recorded.
                RegistryKey itsRegister = regCU.OpenSubKey(@"Software\Evritra\BatteryGauge");
                if (itsRegister != null)
                {
                    //Capability info
                    UInt64 nDYTCMode = 0;
                    // GetValue returns null for a missing value, which leaves nDYTCMode at 0 so
                    // the threshold check below fails.
                    object nodeValue = itsRegister.GetValue("ThinkITSSupport");
                    if (nodeValue != null)
                    {
                        // Going through ToString accepts both a numeric registry value and a digit
                        // string. Non-numeric text throws FormatException and a negative number
                        // throws OverflowException; the catch logs either one and this method adds
                        // nothing further.
                        nDYTCMode = Convert.ToUInt64(nodeValue.ToString());
                    }

                    // GetDYTCVersionString turns the mode number into a version string. Both
                    // conditions must hold before any DYTC entry is added: the mode is at least
                    // 0x5000 and the string is not blank.
                    string respVersion = GetDYTCVersionString(nDYTCMode);
                    if ((nDYTCMode >= 0x5000) && !string.IsNullOrWhiteSpace(respVersion))
                    {
                        _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentCooling.DYTC.Version", respVersion);

                        object nodeEnableAutoModeValue = itsRegister.GetValue("ThinkITSEnableAutoMode");
                        if (nodeEnableAutoModeValue != null)
                        {
                            UInt64 nEnableAuotModeValue = Convert.ToUInt64(nodeEnableAutoModeValue.ToString());
                            // Maps the stored number onto three labels. For example, 0 gives
                            // "NotSupport", 1 gives "Off", and any other number such as 2 gives
                            // "On".
                            string strEnableAuotMode = (0 == nEnableAuotModeValue) ? "NotSupport"
                                                       : ((1 == nEnableAuotModeValue) ? "Off" : "On");
                            _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentCooling.DYTC.EnableAutoMode", strEnableAuotMode);
                        }

                        object nodeSupportWorkStationValue = itsRegister.GetValue("ThinkITSSupportWorkStation");
                        if (nodeSupportWorkStationValue != null)
                        {
                            UInt64 nSupportWorkStationValue = Convert.ToUInt64(nodeSupportWorkStationValue.ToString());
                            // Same three-way mapping for the workstation flag: 0 gives
                            // "Unknown_OldDriver", 1 gives "No", and any other value gives "Yes".
                            string strSupportWorkStation = (0 == nSupportWorkStationValue) ? "Unknown_OldDriver"
                                                                                            : ((1 == nSupportWorkStationValue) ? "No" : "Yes");
                            _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentCooling.DYTC.IsMobileWorkStation", strSupportWorkStation);
                        }

                        // The metrics text value is stored exactly as its ToString form, with no
                        // parsing.
                        object nodeMetricsTextValue = itsRegister.GetValue("ThinkITSMetricsText");
                        if (nodeMetricsTextValue != null)
                        {
                            string strCurState = nodeMetricsTextValue.ToString();
                            _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.IntelligentCooling.DYTC.CurrentSetting", strCurState);
                        }

                    }
                    // The subkey is closed only on the path that opened it, after all values have
                    // been read.
                    itsRegister.Close();
                }
                regCU.Close();

            }
            catch (Exception Exp)
            {
                LogUtil.Logger.Info("IntelligentCoolingEx Exception: " + Exp.Message);
            }
        }

        /// <summary>
        /// Get the setting states of APS
        /// </summary>
        private static void ActiveProtectionSystem()
        {
            try
            {
                // One request returns every active protection setting. Each key is then mapped to
                // its own metric name and format.
                HeartBeatMetrics.Request _apsRequest = new HeartBeatMetrics.Request
                {
                    Contract = Evritra.Modern.Contracts.APS.APSContractConstants.Get.ContractName,
                    Command = Evritra.Modern.Contracts.APS.APSContractConstants.Get.CommandNameGetAPSSettings,
                    Payload = ""
                };

                String responseString = _rpcClient.MakeRequest(_apsRequest.ToJson());
                LogUtil.Logger.Info("Response for [" + _apsRequest.Contract + "]: [" + _apsRequest.Command + "]" + Environment.NewLine + "request:" + Environment.NewLine + _apsRequest.Payload + "response:" + Environment.NewLine + responseString + Environment.NewLine);
                if (responseString != null)
                {
                    int errorcode = HeartBeatMetrics.Serialization<HeartBeatMetrics.Response>.FromJson(responseString).ErrorCode;
                    // An unavailable service is reported through UpdateCancelLabel, and the method
                    // returns without recording anything.
                    if (IsServiceRPCNotAavailable(errorcode))
                    {
                        UpdateCancelLabel(errorcode, MethodInfo.GetCurrentMethod().Name);
                        return;
                    }

                    string payloadString = HeartBeatMetrics.Serialization<HeartBeatMetrics.Response>.FromJson(responseString).Payload;
                    if (payloadString != null)
                    {
                        Evritra.Modern.Contracts.APS.APSSettingsResponse apsResponse = JsonConvert.DeserializeObject<Evritra.Modern.Contracts.APS.APSSettingsResponse>(payloadString);

                        // Only a non-null SettingList is walked. Each setting goes through the
                        // else-if chain, so at most one branch handles it.
                        if (apsResponse != null && apsResponse.SettingList != null)
                        {
                            foreach (Evritra.Modern.Contracts.APS.APSSettingsResponse.Setting setting in apsResponse.SettingList)
                            {
                                if (setting.Key == Evritra.Modern.Contracts.APS.APSContractConstants.Get.szIsAPSEnabled)
                                {
                                    // The enabled state becomes the GetStateValue result with "On"
                                    // and "Off" labels.
                                    string valueLocalized = GetStateValue(setting.Value, setting.Value, "On", "Off");
                                    _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.ActiveProtectionSystem.EnableToggleButton", valueLocalized);
                                }
                                else if (setting.Key == Evritra.Modern.Contracts.APS.APSContractConstants.Get.szSensitivitySetting)
                                {
                                    int n;
                                    // Sensitivity must parse as an integer. Text that does not
                                    // parse records nothing.
                                    if (int.TryParse(setting.Value, out n))
                                    {
                                        string valueLocalized = string.Empty;
                                        // Only 0, 1 and 2 have labels ("High", "Middle", "Low").
                                        // Any other number, such as 3, leaves valueLocalized
                                        // empty, and the check below then skips the insert.
                                        if (n == 0)
                                        {
                                            valueLocalized = "High";
                                        }
                                        else if (n == 1)
                                        {
                                            valueLocalized = "Middle";
                                        }
                                        else if (n == 2)
                                        {
                                            valueLocalized = "Low";
                                        }

                                        if (valueLocalized != string.Empty)
                                        {
                                            _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.ActiveProtectionSystem.ShockDetectionSensitivitySliderBar", valueLocalized);
                                        }
                                    }
                                }
                                else if (setting.Key == Evritra.Modern.Contracts.APS.APSContractConstants.Get.szSensitivityRange)
                                {
                                    // The sensitivity range is skipped on purpose, so no metric is
                                    // produced for it.
                                    continue;
                                }
                                else if (setting.Key == Evritra.Modern.Contracts.APS.APSContractConstants.Get.szAutoDisable)
                                {
                                    string valueLocalized = GetStateValue(setting.Value, setting.Value, "On", "Off");
                                    _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.ActiveProtectionSystem.IgnoreFrequentRepetitiveShocksToggleButton", valueLocalized);
                                }
                                else if (setting.Key == Evritra.Modern.Contracts.APS.APSContractConstants.Get.szSnoozeSetting)
                                {
                                    string valueLocalized = GetStateValue(setting.Value, setting.Value, "On", "Off");
                                    _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.ActiveProtectionSystem.ManuallySuspendAPSToggleButton", valueLocalized);
                                }
                                else if (setting.Key == Evritra.Modern.Contracts.APS.APSContractConstants.Get.szSnoozeTime)
                                {
                                    // The suspend duration is stored as the raw value with "min"
                                    // appended, so "5" is recorded as "5min".
                                    _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.ActiveProtectionSystem.ManuallySuspendDurationComboBox", setting.Value + "min");
                                }
                                else if (setting.Key == Evritra.Modern.Contracts.APS.APSContractConstants.Get.szPenSetting)
                                {
                                    string valueLocalized = GetStateValue(setting.Value, setting.Value, "On", "Off");
                                    _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.ActiveProtectionSystem.SuspendWhenPenInputToggleButton", valueLocalized);
                                }
                                else if (setting.Key == Evritra.Modern.Contracts.APS.APSContractConstants.Get.szPenDelayTime)
                                {
                                    // The pen delay is stored as the raw value with "s" appended,
                                    // so "10" is recorded as "10s".
                                    _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.ActiveProtectionSystem.MinsBeforeEnableAPSWhenPenOutRangeComboBox", setting.Value + "s");
                                }
                                else if (setting.Key == Evritra.Modern.Contracts.APS.APSContractConstants.Get.szTouchSetting)
                                {
                                    string valueLocalized = GetStateValue(setting.Value, setting.Value, "On", "Off");
                                    // Touch input and hand sensing, handled below, use the same
                                    // On/Off mapping as the other toggles.
                                    _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.ActiveProtectionSystem.TouchInputEnableToggleButton", valueLocalized);
                                }
                                else if (setting.Key == Evritra.Modern.Contracts.APS.APSContractConstants.Get.szPSensorSetting)
                                {
                                    string valueLocalized = GetStateValue(setting.Value, setting.Value, "On", "Off");
                                    _settingsDictionary.Add("Features.HardwareSettings.SmartSettings.ActiveProtectionSystem.HandSensingOnEdgesToggleButton", valueLocalized);
                                }
                            }

                            // This is logged once the list was walked, even if no key matched.
                            LogUtil.Logger.Info("APS: Deserialize success");
                        }
                    }
                }
            }
            catch (Exception Exp)
            {
                // Only the exception message is logged. Settings recorded before the failure stay
                // in the shared dictionary.
                LogUtil.Logger.Info("ActiveProtectionSystem Exception: " + Exp.Message);
            }
        }
    }
}
