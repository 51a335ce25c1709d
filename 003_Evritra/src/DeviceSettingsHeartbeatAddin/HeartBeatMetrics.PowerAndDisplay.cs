/*
 * Reads USB charging, power agenda, screen lock, display, eye-care, color and projector-module
 * settings from a local service through the shared _rpcClient, and turns them into named setting
 * entries for a heartbeat report. Each private static method builds one Request for a contract and
 * command, sends it as JSON, and logs the raw exchange. It stops early when the reply is null, or
 * when IsServiceRPCNotAavailable flags the reply's error code, in which case it passes its own
 * name to UpdateCancelLabel. Otherwise the payload is deserialized into a contract type and mapped
 * to fixed string values, written through either _settingsDictionary.Add or AddItemForVanNBaiying.
 * Every method catches all exceptions and only logs their message, so a failure ends that method
 * without reaching its caller.
 */
using Evritra.Modern.Contracts.Display;
using Evritra.Modern.Contracts.OLED;
using Evritra.Modern.Contracts.PowerProfile;
using Evritra.Modern.Plugins.Core.PicoProjectorPlugin;
using Evritra.VantageService.Utilities;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace DeviceSettingsHeartbeatAddin
{
    public partial class HeartBeatMetrics
    {
        /// <summary>
        /// Records USB charging states from the power-profile contract's USB charging mode command.
        /// Nothing at all is written unless the reply carries a value for USBChargingModeStatus.
        /// Once it does, the mode entry depends on the device brand, while the battery-mode and
        /// rapid-charge entries are written for any brand.
        /// </summary>
        private static void AlwaysOnUSB()
        {
            try
            {
                // The command takes no input, so the payload is an empty string rather than a
                // serialized settings object.
                var reqInfo = new Request()
                {
                    Contract = ContractConstants.Get.ContractName,
                    Command = ContractConstants.Get.CommandNameGetUSBChargingMode,
                    Payload = ""
                };
                // Every request in this file passes the two trailing arguments as null; the reply
                // comes back as a JSON string or null.
                var responseStr = _rpcClient.MakeRequest(reqInfo.ToJson(), null, null);
                // The full request and raw response are logged before any parsing, so a reply that
                // later fails to deserialize is still visible in the log.
                LogUtil.Logger.Info($"Response for [{reqInfo.Contract}]: " +
                                    $"[{reqInfo.Command}]{Environment.NewLine}" +
                                    $"request:{Environment.NewLine}" +
                                    $"{reqInfo.Payload}" +
                                    $"response:{Environment.NewLine}" +
                                    $"{responseStr}{Environment.NewLine}");
                // A null reply writes no entries and is not reported as an error; the method
                // simply ends.
                if (responseStr != null)
                {
                    // The error code is checked first so that an unavailable service is reported
                    // through UpdateCancelLabel instead of being parsed as data.
                    var errorCode = Response.FromJson(responseStr).ErrorCode;
                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        // The name passed here identifies which area was cancelled; the early
                        // return means nothing is written for this area.
                        UpdateCancelLabel(errorCode, "AlwaysOnUSB");
                        return;
                    }
                    // The reply is parsed again to reach its payload, which is itself a JSON
                    // string and needs a second deserialization below.
                    var responseModel = Response.FromJson(responseStr);
                    var payload = responseModel.Payload;
                    if (payload != null)
                    {
                        var response = JsonConvert.DeserializeObject<PowerProfileResponse>(payload);
                        // Without a USBChargingModeStatus value, the battery-mode and rapid-charge
                        // fields below are skipped as well, even if the reply filled them.
                        if (response != null && response.USBChargingModeStatus.HasValue)
                        {
                            // One status becomes different keys depending on the device. For the
                            // first brand value it is recorded as a mode name. For the second
                            // brand value, only together with the matching enclosure type, it is
                            // recorded as a checkbox state. Any other brand leaves no mode entry.
                            if (response.USBChargingModeStatus == USBChargingModeStatusType.AlwaysOnEnabled)
                            {
                                if (DeviceInformation.Device.Smbios.Brand == Evritra.VantageService.Utilities.DeviceInformation.Smbios.Model.BrandType.Ideapad)
                                {
                                    AddItemForVanNBaiying("Features.HardwareSettings.Power.AlwaysOnUSB.Mode", "ChargeFromShutdown");
                                }
                                else if (DeviceInformation.Device.Smbios.Brand == Evritra.VantageService.Utilities.DeviceInformation.Smbios.Model.BrandType.Legion && DeviceInformation.Device.Smbios.EvritraEnclosureType == Evritra.VantageService.Utilities.DeviceInformation.Smbios.Model.EnclosureType.Werewolf)
                                {
                                    AddItemForVanNBaiying("Features.HardwareSettings.Power.PowerUse.UsbChargeWhenHibernationAndShutOffCheckBox", "Check");
                                }
                            }
                            else if (response.USBChargingModeStatus == USBChargingModeStatusType.AlwaysOnDisabled)
                            {
                                // Disabled maps to Off for the first brand and to Uncheck for the
                                // second. A status that is neither enabled nor disabled writes
                                // nothing.
                                if (DeviceInformation.Device.Smbios.Brand == Evritra.VantageService.Utilities.DeviceInformation.Smbios.Model.BrandType.Ideapad)
                                {
                                    AddItemForVanNBaiying("Features.HardwareSettings.Power.AlwaysOnUSB.Mode", "Off");
                                }
                                else if (DeviceInformation.Device.Smbios.Brand == Evritra.VantageService.Utilities.DeviceInformation.Smbios.Model.BrandType.Legion && DeviceInformation.Device.Smbios.EvritraEnclosureType == Evritra.VantageService.Utilities.DeviceInformation.Smbios.Model.EnclosureType.Werewolf)
                                {
                                    AddItemForVanNBaiying("Features.HardwareSettings.Power.PowerUse.UsbChargeWhenHibernationAndShutOffCheckBox", "Uncheck");
                                }
                            }
                            // Battery-mode charging uses Checked/Unchecked wording, unlike the
                            // Check/Uncheck pair used for the checkbox keys. A missing or other
                            // status writes no entry.
                            if (response.USBChargingInBatteryModeStatus == USBChargingInBatteryModeStatusType.ChargingInBatteryModeEnabled)
                            {
                                AddItemForVanNBaiying("Features.HardwareSettings.Power.AlwaysOnUSB.InBatteryMode", "Checked");
                            }
                            else if (response.USBChargingInBatteryModeStatus == USBChargingInBatteryModeStatusType.ChargingInBatteryModeDisabled)
                            {
                                AddItemForVanNBaiying("Features.HardwareSettings.Power.AlwaysOnUSB.InBatteryMode", "Unchecked");
                            }
                            // Rapid charging is compared against the USBChargingModeStatusType
                            // members, the same type the main mode uses, rather than a type of its
                            // own.
                            if (response.USBRapidChargingModeStatus == USBChargingModeStatusType.AlwaysOnEnabled)
                            {
                                AddItemForVanNBaiying("Features.HardwareSettings.Power.PowerUse.EnableRapidUsbChargeWhenSystemOnCheckBox", "Check");
                            }
                            else if (response.USBRapidChargingModeStatus == USBChargingModeStatusType.AlwaysOnDisabled)
                            {
                                AddItemForVanNBaiying("Features.HardwareSettings.Power.PowerUse.EnableRapidUsbChargeWhenSystemOnCheckBox", "Uncheck");
                            }
                            // This is logged only for replies that carried a mode status; replies
                            // without one end without a log line.
                            LogUtil.Logger.Info("USBChargingMode: Deserialize success");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from the request, from either deserialization or from the helpers are
                // logged at Info level and swallowed. Entries already written before the throw
                // remain in place.
                LogUtil.Logger.Info("AlwaysOnUSB Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Reports which power agendas are enabled, using the power-profile contract's agenda
        /// command.
        /// </summary>
        private static void PowerUse()
        {
            try
            {
                // The agenda command also takes no input, so the payload stays empty.
                var reqInfo = new Request()
                {
                    Contract = ContractConstants.Get.ContractName,
                    Command = ContractConstants.Get.CommandNameGetPowerAgenda,
                    Payload = ""
                };
                var responseStr = _rpcClient.MakeRequest(reqInfo.ToJson(), null, null);
                LogUtil.Logger.Info($"Response for [{reqInfo.Contract}]: " +
                                    $"[{reqInfo.Command}]{Environment.NewLine}" +
                                    $"request:{Environment.NewLine}" +
                                    $"{reqInfo.Payload}" +
                                    $"response:{Environment.NewLine}" +
                                    $"{responseStr}{Environment.NewLine}");
                if (responseStr != null)
                {
                    var errorCode = Response.FromJson(responseStr).ErrorCode;
                    // The service-unavailable check comes before the payload is read, as in every
                    // method here, and the early return writes nothing for PowerUse.
                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode, "PowerUse");
                        return;
                    }
                    var responseModel = Response.FromJson(responseStr);
                    var payload = responseModel.Payload;
                    if (payload != null)
                    {
                        // The payload holds a list of agendas, each carrying a name and an enabled
                        // status.
                        var allPowerAgendaResponse = JsonConvert.DeserializeObject<AllPowerAgendaResponse>(payload);
                        if (allPowerAgendaResponse != null && allPowerAgendaResponse.AllPowerAgendas != null)
                        {
                            // Each agenda whose status is Enabled adds its Name under the single
                            // AgendaActive key. Disabled agendas add nothing, so when none is
                            // enabled the key is absent from the report.
                            foreach (var item in allPowerAgendaResponse.AllPowerAgendas)
                            {
                                if (item.Enabled == PowerAgendaStatusType.Enabled)
                                {
                                    _settingsDictionary.Add("Features.HardwareSettings.Power.PowerAgenda.AgendaActive", item.Name);
                                }
                            }
                            // This is logged whenever the list was present, including when no
                            // agenda was enabled.
                            LogUtil.Logger.Info("PowerUse: Deserialize success");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failure in any step ends PowerUse with only this log line.
                LogUtil.Logger.Info("PowerUse Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Records the dynamic screen lock option from the power-plan list command. The reply is
        /// read as a PowerProfileResponse and only its DBConLockEvent field is used.
        /// </summary>
        private static void GlobalPowerSettings()
        {
            try
            {
                var reqInfo = new Request()
                {
                    Contract = ContractConstants.Get.ContractName,
                    Command = ContractConstants.Get.CommandNameGetAllPowerPlans,
                    Payload = ""
                };
                var responseStr = _rpcClient.MakeRequest(reqInfo.ToJson(), null, null);
                LogUtil.Logger.Info($"Response for [{reqInfo.Contract}]: " +
                                    $"[{reqInfo.Command}]{Environment.NewLine}" +
                                    $"request:{Environment.NewLine}" +
                                    $"{reqInfo.Payload}" +
                                    $"response:{Environment.NewLine}" +
                                    $"{responseStr}{Environment.NewLine}");
                if (responseStr != null)
                {
                    var errorCode = Response.FromJson(responseStr).ErrorCode;
                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode, "GlobalPowerSettings");
                        return;
                    }
                    var responseModel = Response.FromJson(responseStr);
                    var payload = responseModel.Payload;
                    if (payload != null)
                    {
                        var response = JsonConvert.DeserializeObject<PowerProfileResponse>(payload);
                        if (response != null)
                        {
                            // Starting at Uncheck means the key is written for every reply that
                            // deserializes, not only when the option is on.
                            string strStatus = "Uncheck";
                            // GetValueOrDefault turns a missing value into the type's default, so
                            // only an explicit Yes gives Check. A null field and a No value both
                            // yield Uncheck.
                            if (response.DBConLockEvent.GetValueOrDefault() == YesNoType.Yes)
                            {
                                strStatus = "Check";
                            }
                            _settingsDictionary.Add("Features.HardwareSettings.Power.GlobalPowerSettings.DynamicScreenLockCheckBox", strStatus);
                            LogUtil.Logger.Info("Get-PowerPlan: Deserialize success");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("GlobalPowerSettings Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Records lock-screen brightness and display priority in two steps. A capability request
        /// decides what the device supports, then a settings request supplies the current values,
        /// and each setting is written only if its capability was found. The order matters because
        /// the flags set while reading the first reply are read again while walking the second.
        /// </summary>
        private static void DisplayCameraAudio()
        {
            try
            {
                // The display contract's capability command comes first; its answer only sets the
                // two local flags and writes no entries.
                var reqInfo = new Request()
                {
                    Contract = DisplayContractConstants.Get.ContractName,
                    Command = DisplayContractConstants.Get.CommnadGetCapabilityes,
                    Payload = ""
                };
                var responseStr = _rpcClient.MakeRequest(reqInfo.ToJson(), null, null);
                LogUtil.Logger.Info($"Response for [{reqInfo.Contract}]: " +
                                    $"[{reqInfo.Command}]{Environment.NewLine}" +
                                    $"request:{Environment.NewLine}" +
                                    $"{reqInfo.Payload}" +
                                    $"response:{Environment.NewLine}" +
                                    $"{responseStr}{Environment.NewLine}");
                // Both flags stay false when the capability reply is null, has no payload or lacks
                // the keys. That suppresses the matching entries later, while the settings request
                // still runs.
                var supportLockScreenBrightness = false;
                var supportDisplayPriority = false;
                if (responseStr != null)
                {
                    var errorCode = Response.FromJson(responseStr).ErrorCode;
                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode, "DisplayCameraAudio");
                        return;
                    }
                    var responseModel = Response.FromJson(responseStr);
                    var payload = responseModel.Payload;
                    if (payload != null)
                    {
                        // The capability reply is a list of key/value items, searched below by
                        // key.
                        var capabilityesResponse = JsonConvert.DeserializeObject<Evritra.Modern.Contracts.Display.CapabilityResponse>(payload);
                        if (capabilityesResponse != null && capabilityesResponse.List != null)
                        {
                            // Lock-screen brightness counts as supported only when its capability
                            // item's value matches bool.TrueString through EqualCultureIgnoreCase.
                            // A missing item leaves the flag false.
                            if (capabilityesResponse.List.Items.Any(o => o.key == DisplayContractConstants.Get.ValBrightnessLevelOnLockScreen && EqualCultureIgnoreCase(o.value, bool.TrueString)))
                            {
                                supportLockScreenBrightness = true;
                            }
                            // Only the first item with the display-port key is considered; its
                            // value is read as a bit mask of available ports.
                            var displayPortSwitch = capabilityesResponse.List.Items.FirstOrDefault(o => o.key == DisplayContractConstants.Get.ValDisplayPortSwitch);
                            if (displayPortSwitch != null)
                            {
                                // A non-numeric value leaves supportDisplayPriority false.
                                if (int.TryParse(displayPortSwitch.value, out var intValue))
                                {
                                    // Counts how many of the five lowest bits (1, 2, 4, 8, 16) are
                                    // set and ignores higher bits. For example, 5 sets bits 1 and
                                    // 4 for a count of 2, and 16 gives a count of 1.
                                    var displayPortCount = 0;
                                    if ((intValue & 1) > 0)
                                    {
                                        displayPortCount++;
                                    }
                                    if ((intValue & 4) > 0)
                                    {
                                        displayPortCount++;
                                    }
                                    if ((intValue & 2) > 0)
                                    {
                                        displayPortCount++;
                                    }
                                    if ((intValue & 8) > 0)
                                    {
                                        displayPortCount++;
                                    }
                                    if ((intValue & 16) > 0)
                                    {
                                        displayPortCount++;
                                    }
                                    // Two or more set bits turn the flag on, so 5 enables it while
                                    // 16 and 0 do not.
                                    if (displayPortCount >= 2)
                                    {
                                        supportDisplayPriority = true;
                                    }
                                }
                            }
                        }
                    }
                }
                // The second request reuses reqInfo and responseStr. It is sent even when the
                // first reply was null, but not after the first reply triggered the early return
                // above.
                reqInfo = new Request()
                {
                    Contract = DisplayContractConstants.Get.ContractName,
                    Command = DisplayContractConstants.Get.CommandNameGetSettings,
                    Payload = ""
                };
                responseStr = _rpcClient.MakeRequest(reqInfo.ToJson(), null, null);
                LogUtil.Logger.Info($"Response for [{reqInfo.Contract}]: " +
                                    $"[{reqInfo.Command}]{Environment.NewLine}" +
                                    $"request:{Environment.NewLine}" +
                                    $"{reqInfo.Payload}" +
                                    $"response:{Environment.NewLine}" +
                                    $"{responseStr}{Environment.NewLine}");
                if (responseStr != null)
                {
                    // A service error on this second call is also reported under the
                    // DisplayCameraAudio name, the same label as the first call.
                    var errorCode = Response.FromJson(responseStr).ErrorCode;
                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode, "DisplayCameraAudio");
                        return;
                    }
                    var responseModel = Response.FromJson(responseStr);
                    var payload = responseModel.Payload;
                    if (payload != null)
                    {
                        // The settings reply uses the display contract's DisplaySettingsResponse,
                        // not the OLED type of the same name used in ColorSettings.
                        var settingResponse = JsonConvert.DeserializeObject<Evritra.Modern.Contracts.Display.DisplaySettingsResponse>(payload);
                        if (settingResponse != null && settingResponse.List != null && settingResponse.List.Items != null)
                        {
                            foreach (var item in settingResponse.List.Items)
                            {
                                // The lock-screen setting is written only when its enabled field
                                // matches "true" and the capability step set
                                // supportLockScreenBrightness. The recorded value is the item's
                                // raw value string.
                                if (item.key == DisplayContractConstants.Get.ValBrightnessLevelOnLockScreen)
                                {
                                    if (EqualCultureIgnoreCase(item.enabled, "true"))
                                    {
                                        if (supportLockScreenBrightness)
                                        {
                                            _settingsDictionary.Add("Features.HardwareSettings.DisplayCameraAudio.ApplicationBrightnessControl.EnableToggleButton", item.value);
                                        }
                                    }
                                }
                                else if (item.key == DisplayContractConstants.Get.ValDisplayPortSwitch && supportDisplayPriority)
                                {
                                    // Starts as text carrying the raw value, so a non-numeric or
                                    // zero mask is still reported, e.g. "Unknown value: abc" or
                                    // "Unknown value: 0".
                                    var itemValue = "Unknown value: " + item.value;
                                    if (int.TryParse(item.value, out var intValue))
                                    {
                                        // Unlike the counting above, this chain picks one port by
                                        // a fixed precedence of 1, 4, 2, 8, 16, and the first set
                                        // bit in that order wins. For example, 6 has bits 2 and 4
                                        // and reports OptionalModule, while 10 has bits 2 and 8
                                        // and reports Dock.
                                        if ((intValue & 1) > 0)
                                        {
                                            itemValue = "HDMI";
                                        }
                                        else if ((intValue & 4) > 0)
                                        {
                                            itemValue = "OptionalModule";
                                        }
                                        else if ((intValue & 2) > 0)
                                        {
                                            itemValue = "Dock";
                                        }
                                        else if ((intValue & 8) > 0)
                                        {
                                            itemValue = "USBTypeC";
                                        }
                                        else if ((intValue & 16) > 0)
                                        {
                                            itemValue = "WiGig";
                                        }
                                    }
                                    // This is reached only when supportDisplayPriority is true,
                                    // because the branch tests the flag together with the key.
                                    _settingsDictionary.Add("Features.HardwareSettings.DisplayCameraAudio.DisplayPriorityControl.Mode", itemValue);
                                }
                            }
                            // Reaching this line means the settings list was walked, whether or
                            // not any entry was written.
                            LogUtil.Logger.Info("DisplaySettings: Deserialize success");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("DisplayCameraAudio Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Records eye-care state and color temperature from the vision-protection contract, but
        /// only when the reply reports its capability item as exactly True.
        /// </summary>
        private static void EyeCareMode()
        {
            try
            {
                // Unlike the other requests here, this one sends a serialized settings list
                // holding an OS version item and an ApiCapability item set to False.
                var settingsRequest = new VisionProtectionContract.CTempSettingsRequest
                {
                    List = new VisionProtectionContract.SettingList()
                    {
                        Items = new System.Collections.Generic.List<VisionProtectionContract.Setting>()
                        {
                            new VisionProtectionContract.Setting()
                            {
                                key = VisionProtectionContract.CTempContractConstants.Get.VarOsVersion,
                                value = "10.0.17134"
                            },
                            new VisionProtectionContract.Setting(){key = "ApiCapability", value = "False"}
                        }
                    }
                };
                var reqInfo = new Request()
                {
                    Contract = VisionProtectionContract.CTempContractConstants.Get.ContractName,
                    Command = VisionProtectionContract.CTempContractConstants.Get.CommandNameGetSettings,
                    Payload = JsonConvert.SerializeObject(settingsRequest)
                };
                var responseStr = _rpcClient.MakeRequest(reqInfo.ToJson(), null, null);
                LogUtil.Logger.Info($"Response for [{reqInfo.Contract}]: " +
                                    $"[{reqInfo.Command}]{Environment.NewLine}" +
                                    $"request:{Environment.NewLine}" +
                                    $"{reqInfo.Payload}" +
                                    $"response:{Environment.NewLine}" +
                                    $"{responseStr}{Environment.NewLine}");
                if (responseStr != null)
                {
                    var errorCode = Response.FromJson(responseStr).ErrorCode;
                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode, "EyeCareMode");
                        return;
                    }
                    var responseModel = Response.FromJson(responseStr);
                    var payload = responseModel.Payload;
                    if (payload != null)
                    {
                        // The reply is the same list shape as the request, with key/value Setting
                        // items.
                        var settingResponse = JsonConvert.DeserializeObject<VisionProtectionContract.CTempSettingsResponse>(payload);
                        if (settingResponse != null && settingResponse.List != null && settingResponse.List.Items != null)
                        {
                            // The key APICapability is matched with case-sensitive string
                            // equality.
                            var index = settingResponse.List.Items.FindIndex((VisionProtectionContract.Setting t) => t.key == "APICapability");
                            // A missing capability item and any value other than the exact string
                            // True both end the method with a log line and no entries. A
                            // lower-case "true" is also treated as not supported.
                            if (index != -1)
                            {
                                if (settingResponse.List.Items[index].value != "True")
                                {
                                    LogUtil.Logger.Info("ECM: show link, don't send metrics");
                                    return;
                                }
                            }
                            else
                            {
                                LogUtil.Logger.Info("ECM: show link, don't send metrics");
                                return;
                            }
                            // The capability check passed, so the state and temperature items are
                            // now mapped; other keys are ignored.
                            foreach (var item in settingResponse.List.Items)
                            {
                                if (item.key == VisionProtectionContract.CTempContractConstants.Get.VarEyeModeState)
                                {
                                    // The eye mode state goes through GetStateValue with "On" and
                                    // "Off" as the two labels.
                                    var itemValue = GetStateValue(item.value, item.value, "On", "Off");
                                    _settingsDictionary.Add("Features.HardwareSettings.DisplayCameraAudio.EyeCareToggleButton", itemValue);
                                }
                                else if (item.key == VisionProtectionContract.CTempContractConstants.Get.VarColorTemperature)
                                {
                                    // The color temperature is recorded as its raw string without
                                    // parsing.
                                    _settingsDictionary.Add("Features.HardwareSettings.DisplayCameraAudio.EyeCareSliderBar", item.value);
                                }
                            }
                            LogUtil.Logger.Info("ECM: Deserialize success");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info("EyeCareMode Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Records the color profile and three dimmer settings from the OLED contract's display
        /// settings command, writing every entry through AddItemForVanNBaiying.
        /// </summary>
        private static void ColorSettings()
        {
            try
            {
                var reqInfo = new Request()
                {
                    Contract = OLEDContractConstants.Get.ContractName,
                    Command = OLEDContractConstants.Get.CommandNameGetDisplaySettings,
                    Payload = ""
                };
                var responseStr = _rpcClient.MakeRequest(reqInfo.ToJson(), null, null);
                LogUtil.Logger.Info($"Response for [{reqInfo.Contract}]: " +
                                    $"[{reqInfo.Command}]{Environment.NewLine}" +
                                    $"request:{Environment.NewLine}" +
                                    $"{reqInfo.Payload}" +
                                    $"response:{Environment.NewLine}" +
                                    $"{responseStr}{Environment.NewLine}");

                if (responseStr != null)
                {
                    var errorCode = Response.FromJson(responseStr).ErrorCode;
                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode, "ColorSettings");
                        return;
                    }
                    var responseModel = Response.FromJson(responseStr);
                    var payload = responseModel.Payload;
                    if (payload != null)
                    {
                        // The OLED reply is a key/value list, and the keys are matched against
                        // literal strings rather than contract constants.
                        var settingResponse = JsonConvert.DeserializeObject<Evritra.Modern.Contracts.OLED.DisplaySettingsResponse>(payload);
                        if (settingResponse != null && settingResponse.List != null && settingResponse.List.Items != null)
                        {
                            foreach (var item in settingResponse.List.Items)
                            {
                                if (item.key == "SelectedColorProfile")
                                {
                                    // TryParse overwrites colorMode, so its starting value never
                                    // becomes a result.
                                    var colorMode = ModeID.NONE;
                                    var itemValue = "Unknown Mode id: " + item.value;
                                    // Enum.TryParse accepts a member name or a number and is
                                    // case-sensitive here. A number that matches no member still
                                    // parses and reaches the default branch, so "42" would be
                                    // reported as "42" if no member has that value. Text that
                                    // fails to parse keeps the "Unknown Mode id:" message.
                                    if (Enum.TryParse<ModeID>(item.value, out colorMode))
                                    {
                                        // Known modes map to report labels rather than enum names,
                                        // e.g. CINEMA becomes MoviePro and OFFICE becomes
                                        // BlueLightCutForOffice.
                                        switch (colorMode)
                                        {
                                            case ModeID.NONE:
                                                itemValue = "Native";
                                                break;
                                            case ModeID.STANDARD:
                                                itemValue = "Standard";
                                                break;
                                            case ModeID.PHOTOPRO:
                                                itemValue = "PhotoPro";
                                                break;
                                            case ModeID.CINEMA:
                                                itemValue = "MoviePro";
                                                break;
                                            case ModeID.OFFICE:
                                                itemValue = "BlueLightCutForOffice";
                                                break;
                                            case ModeID.EREADER:
                                                itemValue = "BlueLightCutForReading";
                                                break;
                                            case ModeID.CUSTOM:
                                                itemValue = "Custom";
                                                break;
                                            default:
                                                itemValue = colorMode.ToString();
                                                break;
                                        }
                                    }
                                    // The mode entry is written for every SelectedColorProfile
                                    // item, whether or not its value parsed.
                                    AddItemForVanNBaiying("Features.HardwareSettings.DisplayCameraAudio.ColorSettings.Mode", itemValue);
                                }
                                else if (item.key == "TaskbarDimmer")
                                {
                                    // All three dimmer keys use GetSettingTimerValue to convert
                                    // the item and differ only in the target key.
                                    var itemValue = GetSettingTimerValue(item);
                                    AddItemForVanNBaiying("Features.HardwareSettings.DisplayCameraAudio.OLEDPowerSettings.TaskBarDimComboBox", itemValue);
                                }
                                else if (item.key == "BackgroundDimmer")
                                {
                                    var itemValue = GetSettingTimerValue(item);
                                    AddItemForVanNBaiying("Features.HardwareSettings.DisplayCameraAudio.OLEDPowerSettings.BackgroundDimComboBox", itemValue);
                                }
                                else if (item.key == "DisplayDimmer")
                                {
                                    var itemValue = GetSettingTimerValue(item);
                                    AddItemForVanNBaiying("Features.HardwareSettings.DisplayCameraAudio.OLEDPowerSettings.DisplayDimComboBox", itemValue);
                                }
                            }
                            LogUtil.Logger.Info("OLED: Deserialize success");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The catch covers the whole OLED read, so a throw partway through the list keeps
                // the entries written before it.
                LogUtil.Logger.Info("ColorSettings Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Records projector-module options from the pico projector contract's all-settings
        /// command. The reply holds groups, each containing key/value pairs matched by exact key
        /// strings.
        /// </summary>
        private static void X1PresenterModule()
        {
            try
            {
                var reqInfo = new Request()
                {
                    Contract = Evritra.Modern.Contracts.PicoProjectorPluginContracts.ContractConstants.Get.ContractName,
                    Command = Evritra.Modern.Contracts.PicoProjectorPluginContracts.ContractConstants.Get.CommandNameGetPicoProjectorAllSettings,
                    Payload = ""
                };
                var responseStr = _rpcClient.MakeRequest(reqInfo.ToJson(), null, null);
                LogUtil.Logger.Info($"Response for [{reqInfo.Contract}]: " +
                                    $"[{reqInfo.Command}]{Environment.NewLine}" +
                                    $"request:{Environment.NewLine}" +
                                    $"{reqInfo.Payload}" +
                                    $"response:{Environment.NewLine}" +
                                    $"{responseStr}{Environment.NewLine}");
                if (responseStr != null)
                {
                    var errorCode = Response.FromJson(responseStr).ErrorCode;
                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode, "X1PresenterModule");
                        return;
                    }
                    var responseModel = Response.FromJson(responseStr);
                    var payload = responseModel.Payload;
                    if (payload != null)
                    {
                        // The payload deserializes into PicoPJStatusDictionary, whose Items are
                        // groups of key/value collections walked in two nested loops.
                        var statusDictionary = JsonConvert.DeserializeObject<PicoPJStatusDictionary>(payload);
                        if (statusDictionary != null && statusDictionary.Items != null)
                        {
                            foreach (var arrays in statusDictionary.Items)
                            {
                                // Groups with a null Item collection are skipped rather than
                                // treated as an error.
                                if (arrays.Item != null)
                                {
                                    foreach (var keyValue in arrays.Item)
                                    {
                                        var itemKey = keyValue.Key;
                                        var itemValue = keyValue.Value;
                                        if (itemKey == "PicoPJ-PreventSleepWhenOn-Value")
                                        {
                                            // Boolean options become Check when the value matches
                                            // "true" through EqualCultureIgnoreCase, and Uncheck
                                            // for anything else, including an empty value.
                                            _settingsDictionary.Add("Features.HardwareSettings.DisplayCameraAudio.X1PresenterModule.PreventTabletSleepWhenProjectingCheckBox", EqualCultureIgnoreCase(itemValue, "true") ? "Check" : "Uncheck");
                                        }
                                        else if (itemKey == "PicoPJ-PopupWndOpenOption-Value")
                                        {
                                            _settingsDictionary.Add("Features.HardwareSettings.DisplayCameraAudio.X1PresenterModule.PopupControlOpenWhenProjectorOnCheckBox", EqualCultureIgnoreCase(itemValue, "true") ? "Check" : "Uncheck");
                                        }
                                        else if (itemKey == "PicoPJ-PopupWndCloseOption-Value")
                                        {
                                            _settingsDictionary.Add("Features.HardwareSettings.DisplayCameraAudio.X1PresenterModule.PopupControlCloseIfIdle30SecsCheckBox", EqualCultureIgnoreCase(itemValue, "true") ? "Check" : "Uncheck");
                                        }
                                        else if (itemKey == "PicoPJ-DisplayDimMins-Value")
                                        {
                                            // The dim delay is read as a number of seconds. A
                                            // non-integer value writes no entry for this key.
                                            if (int.TryParse(itemValue, out var intValue))
                                            {
                                                string seconds = "";
                                                // Known delays map to menu-style labels, e.g. 60
                                                // gives "1min" and 300 gives "5mins", and 999999 is
                                                // reported as "Never".
                                                if (intValue == 10)
                                                {
                                                    seconds = "10secs";
                                                }
                                                else if (intValue == 30)
                                                {
                                                    seconds = "30secs";
                                                }
                                                else if (intValue == 60)
                                                {
                                                    seconds = "1min";
                                                }
                                                else if (intValue == 120)
                                                {
                                                    seconds = "2mins";
                                                }
                                                else if (intValue == 300)
                                                {
                                                    seconds = "5mins";
                                                }
                                                else if (intValue == 600)
                                                {
                                                    seconds = "10mins";
                                                }
                                                else if (intValue == 999999)
                                                {
                                                    seconds = "Never";
                                                }
                                                else
                                                {
                                                    // Any other integer is reported as the raw number
                                                    // plus "secs", so 45 gives "45secs" and 0 gives
                                                    // "0secs".
                                                    seconds = intValue.ToString() + "secs";
                                                }
                                                _settingsDictionary.Add("Features.HardwareSettings.DisplayCameraAudio.X1PresenterModule.DimTabletDisplayAfterProjectorOnForComboBox", seconds);
                                            }
                                        }
                                        else if (itemKey == "PicoPJ-HDMIOutOption-Value")
                                        {
                                            // The HDMI option follows the same Check/Uncheck rule
                                            // as the other boolean options above.
                                            _settingsDictionary.Add("Features.HardwareSettings.DisplayCameraAudio.X1PresenterModule.ProjectTabletContentWhenHDMIInButNoInputSignalCheckBox", EqualCultureIgnoreCase(itemValue, "true") ? "Check" : "Uncheck");
                                        }
                                    }
                                }
                            }
                            LogUtil.Logger.Info("PicoPJStatus: Deserialize success");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions anywhere in the projector read are logged and swallowed, like in the
                // other methods.
                LogUtil.Logger.Info("X1PresenterModule Exception: " + e.Message);
            }
        }
    }
}
