/*
 * Gathers device-settings heartbeat metrics by querying a local RPC service one contract at a time
 * and logging the collected key/value pairs through Instance.Log for three targets: Vantage,
 * Baiying and SE. CheckMetricsStatus holds _MetricsLock while it runs MetricsCollection and then
 * CollectSEFeaturesMetrics. MetricsCollection resets the shared dictionaries, reads device info,
 * runs groups of feature probes in parallel stages, and then sends the Vantage dictionary.
 * CollectSEFeaturesMetrics adds the service's own SE and Baiying lists and sends those. Probes
 * share _settingsDictionary, _baiyingSettingsDic and _cancelCollectionTaskLabel. A probe that gets
 * an error code from 1700 to 2000 sets the label, so later stages are skipped and the Vantage send
 * is dropped.
 */
using GarneVel;
using Evritra.VantageService.Utilities;
using SelveZo.PayloadTypes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Windows.Data.Json;
using static DeviceSettingsHeartbeatAddin.Services.EventLogger;

namespace DeviceSettingsHeartbeatAddin
{
    public partial class HeartBeatMetrics
    {
        /// <summary>
        /// Entry point for one heartbeat run. The two send flags choose which targets receive data,
        /// and bCheckCap is only passed through to MetricsCollection.
        /// </summary>
        internal static void CheckMetricsStatus(bool bSendVanMetrics, bool bSendBaiyingMetrics, bool bCheckCap)
        {
            try
            {
                // Keeps concurrent callers from running collections at the same time, since both
                // steps clear and refill the same static dictionaries. MetricsCollection contains
                // no await, so although it is declared async void it runs to completion inside
                // this lock before the SE step starts.
                lock (_MetricsLock)
                {
                    // Must run first: it stores _bSendVanMetrics and _bSendBaiyingMetrics and
                    // clears _baiyingSettingsDic, and CollectSEFeaturesMetrics relies on all of
                    // these.
                    MetricsCollection(bSendVanMetrics, bSendBaiyingMetrics, bCheckCap);
                    // Runs even when MetricsCollection stopped early or set the cancel label,
                    // because this method checks its own RPC result rather than the label.
                    CollectSEFeaturesMetrics();
                }

            }
            catch (Exception e)
            {
                // Only the stack trace is logged, not the message. A failure here ends the run
                // silently for the caller.
                LogUtil.Logger.Info("CheckMetricsStatus" + e.StackTrace);
            }
        }

        /// <summary>
        /// Inclusive range check on the Response.ErrorCode value. For example, 1700 and 2000 both
        /// return true, while 1699 and 2001 return false.
        /// </summary>
        private static bool IsServiceRPCNotAavailable(int errorcode)
        {
            return errorcode >= 1700 && errorcode <= 2000;
        }

        /// <summary>
        /// Raises the shared cancel label and logs the calling method's name, which the compiler
        /// fills in through CallerMemberName. Several parallel probes may call this in the same
        /// stage.
        /// </summary>
        private static void UpdateCancelLabel(int errorcode, [CallerMemberName] string functionName="")
        {
            LogUtil.Logger.Info($"{nameof(UpdateCancelLabel)} -> Function Name: {functionName}, errorcode: {errorcode}");
            // The value only changes from 0 to 1. If the label is already 1, the call does
            // nothing, so repeated errors leave it at 1. MetricsCollection resets it to 0 at the
            // start of each run.
            Interlocked.CompareExchange(ref _cancelCollectionTaskLabel, 1, 0); ;
        }

        /// <summary>
        /// Runs the feature probes in fixed stages and sends the Vantage dictionary if the run was
        /// not cancelled. The cancel label is checked between stages, so a probe that hits an RPC
        /// error cannot stop others in the same stage, but it does prevent every later stage from
        /// starting. If any started task faults, Task.WaitAll throws, and the catch below ends the
        /// run without sending.
        /// </summary>
        async static private void MetricsCollection(bool bSendVanMetrics, bool bSendBaiyingMetrics, bool bCheckCap)
        {
            try
            {
                LogUtil.Logger.Info($"MetricsCollection Entry, bSendVanMetrics is: {bSendVanMetrics} bSendBaiyingMetrics is: {bSendBaiyingMetrics}, bCheckCap is: {bCheckCap}");
                // These flags are kept in static fields so that CollectSEFeaturesMetrics, which
                // runs next, can decide whether to send Baiying and SE data.
                _bSendVanMetrics = bSendVanMetrics;
                _bSendBaiyingMetrics = bSendBaiyingMetrics;
                // Both dictionaries start empty each run. Only the Vantage one is seeded with the
                // HeartBeatAddin marker, so a Vantage send always carries at least that one pair.
                _settingsDictionary.Clear();
                _baiyingSettingsDic.Clear();
                _settingsDictionary.Add("HeartBeatAddin", "Enable");
                // Clears a cancellation left over from an earlier run. Without this reset, one
                // failed run would suppress every later collection.
                Interlocked.Exchange(ref _cancelCollectionTaskLabel, 0);

                // Creates a token source that cancels after 300 seconds. The using block disposes
                // it once the stages below finish.
                _CancelTokenSrc = new CancellationTokenSource(TimeSpan.FromSeconds(300));
                
                using (_CancelTokenSrc)
                {
                    // Not wrapped in its own try. A malformed device-info payload throws into the
                    // outer catch and aborts the whole collection, including the Vantage send.
                    // This call also sets isSMode and isARM, which the productivity check below
                    // reads.
                    GetDeviceInfoAndFilter();

                    // Stage 1 runs two probe groups in parallel and waits for both before the
                    // label is checked again.
                    if (_cancelCollectionTaskLabel == 0)
                    {
                        Task[] taskArray = new Task[2];
                        taskArray[0] = Task.Factory.StartNew(() => IdeaNotebookAddinTask());
                        taskArray[1] = Task.Factory.StartNew(() => SmartInteractAddinTask());
                        Task.WaitAll(taskArray);
                    }

                    // Stage 2 runs only if nothing in stage 1 reported the RPC service
                    // unavailable.
                    if (_cancelCollectionTaskLabel == 0)
                    {
                        Task[] taskArray = new Task[3];
                        taskArray[0] = Task.Factory.StartNew(() => PowerPageFeatureTask());
                        taskArray[1] = Task.Factory.StartNew(() => AudioFeatureTask());
                        taskArray[2] = Task.Factory.StartNew(() => DisplayFeatureTask());
                        Task.WaitAll(taskArray);
                    }

                    // Stage 3 runs five task groups in parallel. Two of them only write a log
                    // line.
                    if (_cancelCollectionTaskLabel == 0)
                    {
                        Task[] taskArray = new Task[5];
                        taskArray[0] = Task.Factory.StartNew(() => InputFeatureTask());
                        taskArray[1] = Task.Factory.StartNew(() => GestureFeatureTask());
                        taskArray[2] = Task.Factory.StartNew(() => WidgetFeatureTask());
                        taskArray[3] = Task.Factory.StartNew(() => PrivacyProtectionFeatureTask());
                        taskArray[4] = Task.Factory.StartNew(() => OthersFeatureTask());
                        Task.WaitAll(taskArray);
                    }

                    // Advanced productivity probes are skipped on S mode or ARM64 systems, as
                    // detected by GetDeviceInfoAndFilter. If device info could not be read, these
                    // flags keep whatever values they already held.
                    if (isSMode || isARM)
                    {
                        LogUtil.Logger.Info("Productivity features not support in SMode or ARM.");
                    }
                    else
                    {
                        // Blocks this thread on the hypothesis-group query. Only an explicit
                        // "true" result enables the productivity stage.
                        var isProductivityGetSettingsHYP = Task<bool>.Run(() => Productivity_GetAdvancesettingsHYP()).GetAwaiter().GetResult();
                        if (isProductivityGetSettingsHYP)
                        {
                            LogUtil.Logger.Info("Support Productivity features.");
                            if (_cancelCollectionTaskLabel == 0)
                            {
                                Task[] taskArray = new Task[1];
                                taskArray[0] = Task.Factory.StartNew(() => AdvancedDeviceSettingsFeatureTask());
                                Task.WaitAll(taskArray);
                            }
                        }
                        else
                        {
                            LogUtil.Logger.Info("Not Support Productivity features.");
                        }
                    }
                }

                // A label of 1 means some probe saw an RPC-unavailable code. In that case nothing
                // is sent to Vantage, even when bSendVanMetrics is true.
                if (_cancelCollectionTaskLabel == 0)
                {
                    if (bSendVanMetrics)
                    {
                        SendSettingsMetrics(ref _settingsDictionary, MetricsApp.Vantage);
                        LogUtil.Logger.Info("Finish sending Vantage Metrics");
                    }
                }
                else
                {
                    LogUtil.Logger.Info("Skip Metrics send. Vantage Service RPC is not available!");
                }

            }
            catch (Exception e)
            {
                // Only the message is logged. Any pairs collected so far stay in the dictionaries,
                // but they are not sent for this run.
                LogUtil.Logger.Info($"Collection failed:" + e.Message);
                return;
            }
        }

        /// <summary>
        /// Stage 1 group: it calls these probes one after another on a single pool thread, in the
        /// order listed.
        /// </summary>
        private static void IdeaNotebookAddinTask()
        {
            IdeaConservationModeNExpressCharge();
            BatteryTemporaryMode();
            AlwaysOnUSB();
            PowerUse();
            GlobalPowerSettings();
            KeyboardBacklight();
            IdeaFnLock();
            IdeaKeyboardTopRow();
            IdeaIntelligentCooling();
            IdeaBatteryNightCharge();
        }

        /// <summary>
        /// Stage 1 group that runs alongside IdeaNotebookAddinTask. It also includes the
        /// privacy-protection probe, which is why the stage 3 privacy task does no work.
        /// </summary>
        private static void SmartInteractAddinTask()
        {
            EyeCareMode();
            ZeroTouch();
            PrivacyProtection();
            IdeaSmartGesture();
            PrecisionTouchPad();
            GetCapabilityMetrics();
        }


        /// <summary>
        /// Stage 2 power-page probes. ThinkBatteryInformation is declared async void but has no
        /// await, so it finishes before IntelligentCooling starts.
        /// </summary>
        private static void PowerPageFeatureTask()
        {
            ThinkBatteryInformation();
            ThinkPowerPerformance();
            IntelligentCooling();
            IntelligentCoolingEx();
            FlipToBoot();
        }
        /// <summary>
        /// Stage 2 audio probes, run in sequence on one thread.
        /// </summary>
        private static void AudioFeatureTask()
        {
            SmartEngineNoiseCancelling();
            SmartEngineEarphoneTWS();
            DolbySettings();
            MicrophoneSettings();
        }

        /// <summary>
        /// Stage 2 display probes, run in sequence on one thread.
        /// </summary>
        private static void DisplayFeatureTask()
        {
            DisplayCameraAudio();
            ColorSettings();
            IntelligentSensing();
            SuperResolution();
        }
        /// <summary>
        /// Stage 3 input and keyboard probes, run in sequence on one thread.
        /// </summary>
        private static void InputFeatureTask()
        {
            IdeaDeviceInfoHotKey();
            IdeaUserDefinedKey();
            IdeaOsdIntegration();
            IdeaFnCtrlSwap();
            ThinkKBDManagerFunction();
        }

        /// <summary>
        /// Does no collection. The task exists only to fill its slot in the stage 3 array.
        /// </summary>
        private static void GestureFeatureTask()
        {
            LogUtil.Logger.Info("PrivacyProtection called by SmartInteractAddinTask. Skip this task!");
        }

        /// <summary>
        /// Stage 3 battery gauge and widget probes.
        /// </summary>
        private static void WidgetFeatureTask()
        {
            EvritraBatteryGauge();
            EvritraBatteryWidget();
        }

        /// <summary>
        /// Does no collection, because PrivacyProtection has already run in SmartInteractAddinTask
        /// during stage 1.
        /// </summary>
        private static void PrivacyProtectionFeatureTask()
        {
            LogUtil.Logger.Info("PrivacyProtection called by SmartInteractAddinTask. Skip this task!");
        }

        /// <summary>
        /// Productivity stage probes. They run only when the AdvancedToolkit hypothesis group
        /// returns true and the system is neither S mode nor ARM64.
        /// </summary>
        private static void AdvancedDeviceSettingsFeatureTask()
        {
            Productivity_GetBIOSAssisFeature();
            Productivity_GetGPUMode();
            Productivity_GetIOControlStatus();
        }
        /// <summary>
        /// Stage 3 miscellaneous probes, run in sequence on one thread.
        /// </summary>
        private static void OthersFeatureTask()
        {
            WifiSecurity();
            X1PresenterModule();
            ActiveProtectionSystem();
        }

        /// <summary>
        /// Asks the device-filter contract whether the SEMetrics hypothesis group is enabled. The
        /// check defaults to collecting: it returns false only when Result is a string that
        /// Boolean.TryParse reads as false, such as "False" or "false". A null Result, text that
        /// does not parse, a non-string Result (the cast throws), or any RPC or parse exception all
        /// return true.
        /// </summary>
        private static bool CollectSEFeaturesMetricsHYP()
        {
            try
            {
                DeviceSettingsHeartbeatAddin.Model.DevFilterResponse devFilterResponse = new DeviceSettingsHeartbeatAddin.Model.DevFilterResponse();
                // Uses a separate client created with its own caller token, not the shared
                // _rpcClient that the other probes use.
                RpcClient client = new RpcClient("YOUR-DEVFILTER-CALLER-TOKEN");
                var filterRequest = new Request
                {
                    Contract = "Utilities.DeviceFilter",
                    Command = "calc",
                    Payload = "{\"var\": \"HypothesisGroups.SEMetrics\"}"
                };
                var FilterResponseJson = client.MakeRequest(filterRequest.ToJson());
                var payload = Serialization<Response>.FromJson(FilterResponseJson).Payload;
                devFilterResponse = SerializeUtil.Serialization<DeviceSettingsHeartbeatAddin.Model.DevFilterResponse>.FromJson(payload);
                bool isGetSEHeartBeatEnabled;
                if (devFilterResponse.Result != null && Boolean.TryParse((string)devFilterResponse.Result, out isGetSEHeartBeatEnabled))
                {
                    if (isGetSEHeartBeatEnabled == false)
                    {
                        LogUtil.Logger.Info("CollectSEFeaturesMetricsHYP::Don't collect SE metrics");
                        return false;
                    }

                }
                LogUtil.Logger.Info("CollectSEFeaturesMetricsHYP::Collect SE metrics");
                return true;
            }
            catch (Exception)
            {
                LogUtil.Logger.Info("CollectSEFeaturesMetricsHYP has an exception");
                return true;
            }
        }

        /// <summary>
        /// Fetches the service's heartbeat setting list and splits it by Source into the Baiying
        /// and SE dictionaries, then sends each one according to the flags saved by
        /// MetricsCollection. If the RPC is unavailable, it sets the cancel label and returns
        /// before sending either target.
        /// </summary>
        private static void CollectSEFeaturesMetrics()
        {
            try
            {
                LogUtil.Logger.Info("GetSEFeaturesMetrics Entry.");
                if (CollectSEFeaturesMetricsHYP())
                {
                    // Only the SE dictionary is cleared here. _baiyingSettingsDic still holds the
                    // pairs the probes added during MetricsCollection, so the Baiying send
                    // combines probe pairs with the service's Baiying list.
                    _seSettingsDictionary.Clear();
                    var requestString = new Request
                    {
                        Contract = "SystemManagement.SEMetrics",
                        Command = "Get-SEHeartBeatMetrics",
                        Payload = ""
                    };
                    var responseString = _rpcClient.MakeRequest(requestString.ToJson());
                    LogUtil.Logger.Info("Response for [" + requestString.Contract + "]: [" + requestString.Command + "]" + Environment.NewLine + "request:" + Environment.NewLine + requestString.Payload + "response:" + Environment.NewLine + responseString + Environment.NewLine);
                    if (responseString != null)
                    {
                        int errorCode = Serialization<Response>.FromJson(responseString).ErrorCode;
                        if (IsServiceRPCNotAavailable(errorCode))
                        {
                            UpdateCancelLabel(errorCode);
                            return;
                        }

                        var responsePayload = Serialization<Response>.FromJson(responseString).Payload;
                        if (responsePayload != null)
                        {
                            DeviceSettingsHeartbeatAddin.Model.SEMetrics.SEMetricsResponse seMetricsResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<DeviceSettingsHeartbeatAddin.Model.SEMetrics.SEMetricsResponse>(responsePayload);
                            if (seMetricsResponse != null && seMetricsResponse.SettingList != null)
                            {
                                // Source matching is exact and case-sensitive. A setting whose
                                // Source is "baiying", empty, or any other value is dropped.
                                foreach (DeviceSettingsHeartbeatAddin.Model.SEMetrics.Setting setting in seMetricsResponse.SettingList)
                                {
                                    if (string.Equals(setting.Source, "Baiying", StringComparison.Ordinal))
                                    {
                                        _baiyingSettingsDic.Add(setting.Key, setting.Value);
                                    }
                                    else if (string.Equals(setting.Source, "SE", StringComparison.Ordinal))
                                    {
                                        _seSettingsDictionary.Add(setting.Key, setting.Value);
                                    }
                                }
                            }
                        }
                    }
                    // Both sends run whenever the query did not report the RPC as unavailable. A
                    // null response or payload still sends whatever the dictionaries already hold.
                    if (_bSendBaiyingMetrics)
                    {
                        LogUtil.Logger.Info("Finish sending Baiying Metrics");
                        // Sent regardless of _cancelCollectionTaskLabel, so Baiying data can go
                        // out even in a run whose Vantage send was skipped.
                        SendSettingsMetrics(ref _baiyingSettingsDic, MetricsApp.Baiying);
                    }
                    // The SE send is gated by the Vantage flag, not by a separate SE flag.
                    if (_bSendVanMetrics)
                    {
                        LogUtil.Logger.Info("Finish sending SE Metrics");
                        SendSettingsMetrics(ref _seSettingsDictionary, MetricsApp.SE);
                    }
                }
                else
                {
                    LogUtil.Logger.Info("HYP Disable. Don't collect SE metrics.");
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info($"InnerException: " + e.Message);
            }
        }


        /// <summary>
        /// Formats every pair with _SettingsFormat, joins the results, strips any trailing commas
        /// from the joined text, wraps it in _SettingsStatesFormat, and logs it under the given
        /// app. An empty dictionary yields the wrapper with empty contents. The dictionary is
        /// passed by ref but only read.
        /// </summary>
        private static void SendSettingsMetrics(ref LockedDictionary settingsStatusDictionary, MetricsApp metricsApp)
        {
            StringBuilder settingsStatesStringBuilder = new StringBuilder();
            StringBuilder SettingSb = new StringBuilder();
            foreach (var item in settingsStatusDictionary)
            {
                SettingSb.AppendFormat(_SettingsFormat, item.Key, item.Value);
            }
            settingsStatesStringBuilder.AppendFormat(_SettingsStatesFormat, SettingSb.ToString().TrimEnd(','));
            Instance.Log(settingsStatesStringBuilder.ToString(), metricsApp);
        }
        

        /// <summary>
        /// Records one pair in both the Vantage and Baiying dictionaries. A blank or whitespace key
        /// is skipped so that neither dictionary receives it.
        /// </summary>
        private static void AddItemForVanNBaiying(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return;
            }
            _settingsDictionary.Add(key, value);
            _baiyingSettingsDic.Add(key, value);
        }

        /// <summary>
        /// Queries the AdvancedToolkit hypothesis group through the shared _rpcClient. Unlike the
        /// SE check, this defaults to off: it returns true only when Result parses as true. A null
        /// Result, unparseable text, or any exception returns false.
        /// </summary>
        private static bool Productivity_GetAdvancesettingsHYP()
        {
            bool isGetAdvanceSettingsEnabled = false;
            try
            {
                DeviceSettingsHeartbeatAddin.Model.DevFilterResponse devFilterResponse = new DeviceSettingsHeartbeatAddin.Model.DevFilterResponse();
                var filterRequest = new Request
                {
                    Contract = "Utilities.DeviceFilter",
                    Command = "calc",
                    Payload = "{\"var\": \"HypothesisGroups.AdvancedToolkit\"}"
                };
                var FilterResponseJson = _rpcClient.MakeRequest(filterRequest.ToJson());
                var payload = Serialization<Response>.FromJson(FilterResponseJson).Payload;
                devFilterResponse = SerializeUtil.Serialization<DeviceSettingsHeartbeatAddin.Model.DevFilterResponse>.FromJson(payload);
                if (devFilterResponse.Result != null)
                {
                    LogUtil.Logger.Info($"Response for {nameof(Productivity_GetAdvancesettingsHYP)}: {devFilterResponse.Result}");
                    // When TryParse fails, it sets the out value to false, so unparseable text
                    // counts as disabled.
                    Boolean.TryParse((string)devFilterResponse.Result, out isGetAdvanceSettingsEnabled);
                    if (isGetAdvanceSettingsEnabled == true)
                    {
                        LogUtil.Logger.Info("HYP_Productivity enable.");
                    }
                    else
                    {
                        LogUtil.Logger.Info("HYP_Productivity disable.");
                    }
                }
                else
                {
                    LogUtil.Logger.Info("HYP_Productivity failed.");
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info($"InnerException: " + e.Message);
                return false;
            }
            return isGetAdvanceSettingsEnabled;
        }

        /// <summary>
        /// Maps the BIOS assistant's supported-function flags to "True"/"False" pairs for both
        /// Vantage and Baiying.
        /// </summary>
        private static void Productivity_GetBIOSAssisFeature()
        {
            try
            {
                var requestString = new Request
                {
                    Contract = "Bios.Assistant",
                    Command = "Get-SupportFunction",
                    Payload = ""
                };
                var responseString = _rpcClient.MakeRequest(requestString.ToJson());
                LogUtil.Logger.Info("Response for [" + requestString.Contract + "]: [" + requestString.Command + "]" + Environment.NewLine + "request:" + Environment.NewLine + requestString.Payload + "response:" + Environment.NewLine + responseString + Environment.NewLine);

                if (responseString != null)
                {
                    int errorCode = Serialization<Response>.FromJson(responseString).ErrorCode;
                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode);
                        return;
                    }

                    var responsePayload = Serialization<Response>.FromJson(responseString).Payload;
                    if (responsePayload != null)
                    {
                        BiosFunction biosFun = Newtonsoft.Json.JsonConvert.DeserializeObject<BiosFunction>(responsePayload);
                        if (biosFun != null)
                        {
                            AddItemForVanNBaiying("Features.HardwareSettings.Advancedsettings.SecureWipe", biosFun.SecureWipe ? "True" : "False");
                            AddItemForVanNBaiying("Features.HardwareSettings.Advancedsettings.SetupUtility", biosFun.SetupUtility ? "True" : "False");
                            AddItemForVanNBaiying("Features.HardwareSettings.Advancedsettings.InterruptMenu", biosFun.InterruptMenu ? "True" : "False");
                            AddItemForVanNBaiying("Features.HardwareSettings.Advancedsettings.BiosAssistant", biosFun.BiosAssistant ? "True" : "False");
                            AddItemForVanNBaiying("Features.HardwareSettings.Advancedsettings.LogoDIY", biosFun.LogoDIY ? "True" : "False");
                            // PCReset and FirmwareInfo are reported as "True" whenever the payload
                            // deserializes. They do not depend on any field in the response.
                            AddItemForVanNBaiying("Features.HardwareSettings.Advancedsettings.PCReset", "True");
                            AddItemForVanNBaiying("Features.HardwareSettings.Advancedsettings.FirmwareInfo", "True");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info($"InnerException: " + e.Message);
            }
        }

        /// <summary>
        /// Decides whether the GPU mode query should be made. It returns true only when
        /// SupportGPUMode is 2 or 3. Any other value, a null response or payload, an
        /// RPC-unavailable code (which also sets the cancel label) or an exception returns false.
        /// </summary>
        private static bool Productivity_GetGPUModeCapability()
        {
            try
            {
                var requestString = new Request
                {
                    Contract = "Bios.Assistant",
                    Command = "Get-BiosCapability",
                    Payload = ""
                };
                var responseString = _rpcClient.MakeRequest(requestString.ToJson());
                LogUtil.Logger.Info("Response for [" + requestString.Contract + "]: [" + requestString.Command + "]" + Environment.NewLine + "request:" + Environment.NewLine + requestString.Payload + "response:" + Environment.NewLine + responseString + Environment.NewLine);

                if (responseString != null)
                {
                    int errorCode = Serialization<Response>.FromJson(responseString).ErrorCode;
                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode);
                        return false;
                    }

                    var responsePayload = Serialization<Response>.FromJson(responseString).Payload;
                    if (responsePayload != null)
                    {
                        BiosCapability bc = Newtonsoft.Json.JsonConvert.DeserializeObject<BiosCapability>(responsePayload);
                        if (bc != null)
                        {
                            LogUtil.Logger.Info($"Get GPU Mode Caps: {bc.SupportGPUMode}");
                            if (bc.SupportGPUMode == 2 || bc.SupportGPUMode == 3)
                            {
                                LogUtil.Logger.Info("Support GPU Mode wave1");
                                return true;
                            }
                            LogUtil.Logger.Info("Not for GPU Mode wave1");

                        }

                    }
                }
                
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info($"InnerException: " + e.Message);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Reads the current GPU mode only after the capability check passes, so a capability call
        /// that reports the RPC unavailable also skips this query.
        /// </summary>
        private static void Productivity_GetGPUMode()
        {
            try
            {
                if (Productivity_GetGPUModeCapability() == true)
                {
                    var requestString = new Request
                    {
                        Contract = "Bios.Assistant",
                        Command = "Get-GPUMode",
                        Payload = ""
                    };
                    var responseString = _rpcClient.MakeRequest(requestString.ToJson());
                    LogUtil.Logger.Info("Response for [" + requestString.Contract + "]: [" + requestString.Command + "]" + Environment.NewLine + "request:" + Environment.NewLine + requestString.Payload + "response:" + Environment.NewLine + responseString + Environment.NewLine);

                    if (responseString != null)
                    {
                        int errorCode = Serialization<Response>.FromJson(responseString).ErrorCode;
                        if (IsServiceRPCNotAavailable(errorCode))
                        {
                            UpdateCancelLabel(errorCode);
                            return;
                        }

                        var responsePayload = Serialization<Response>.FromJson(responseString).Payload;
                        if (responsePayload != null)
                        {
                            GPUModeStatusData gmsd = Newtonsoft.Json.JsonConvert.DeserializeObject<GPUModeStatusData>(responsePayload);
                            if (gmsd != null)
                            {
                                // Enum.GetName returns null when IGPUMode has no matching
                                // GPUModeStatus member, so an unknown mode is recorded with a null
                                // value under a valid key.
                                string mode = Enum.GetName(typeof(GPUModeStatus), gmsd.IGPUMode);
                                LogUtil.Logger.Info($"GPU mode: {mode}");
                                AddItemForVanNBaiying("Features.HardwareSettings.Advancedsettings.GPUMode", mode);
                            }
                            
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info($"InnerException: " + e.Message);
            }
        }

        /// <summary>
        /// Reports whether the BIOS exposes any I/O control items. The summary flag goes to both
        /// targets, and the individual item values go only to Baiying.
        /// </summary>
        private static void Productivity_GetIOControlStatus()
        {
            try
            {
                var requestString = new Request
                {
                    Contract = "Bios.Assistant",
                    Command = "Get-IOControl",
                    Payload = ""
                };
                var responseString = _rpcClient.MakeRequest(requestString.ToJson());
                LogUtil.Logger.Info("Response for [" + requestString.Contract + "]: [" + requestString.Command + "]" + Environment.NewLine + "request:" + Environment.NewLine + requestString.Payload + "response:" + Environment.NewLine + responseString + Environment.NewLine);

                if (responseString != null)
                {
                    int errorCode = Serialization<Response>.FromJson(responseString).ErrorCode;
                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode);
                        return;
                    }

                    var responsePayload = Serialization<Response>.FromJson(responseString).Payload;
                    if (responsePayload != null)
                    {
                        IOControlResponse ioControlResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<IOControlResponse>(responsePayload);
                        if (ioControlResponse != null)
                        {
                            // A null array and an empty array both count as zero length and give
                            // "False".
                            AddItemForVanNBaiying("Features.HardwareSettings.Advancedsettings.IOControl", ((ioControlResponse.IOControlItems?.Length ?? 0) != 0) ? "True" : "False");
                            if ((ioControlResponse.IOControlItems?.Length ?? 0) != 0)
                            {
                                foreach (IOControlItem item in ioControlResponse.IOControlItems)
                                {
                                    // Each item becomes its own Baiying key. For example, an item
                                    // named X is stored as
                                    // Features.HardwareSettings.Advancedsettings.IOControl.X with
                                    // its ItemValue.
                                    _baiyingSettingsDic.Add("Features.HardwareSettings.Advancedsettings.IOControl." + item.ItemName, item.ItemValue);
                                }
                                LogUtil.Logger.Info($"Has IOControl items: count = {ioControlResponse.IOControlItems?.Length}");
                            }
                            else
                            {
                                LogUtil.Logger.Info("No IOControl items");
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info($"Productivity_GetIOControlStatus Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Reads device info and sets the static isThink, isSMode and isARM flags. A null response,
        /// null payload or RPC-unavailable code leaves the flags unchanged. Missing JSON members
        /// make the Windows.Data.Json getters throw, and the caller's catch handles that.
        /// </summary>
        private static void GetDeviceInfoAndFilter()
        {
            var requestString = new Request
            {
                Contract = "VantageService.DeviceInfo",
                Command = "Get-DeviceInfo",
                Payload = ""
            };
            var responseString = _rpcClient.MakeRequest(requestString.ToJson());
            LogUtil.Logger.Info("Response for [" + requestString.Contract + "]: [" + requestString.Command + "]" + Environment.NewLine + "request:" + Environment.NewLine + requestString.Payload + "response:" + Environment.NewLine + responseString + Environment.NewLine);

            if (responseString != null)
            {
                int errorCode = Serialization<Response>.FromJson(responseString).ErrorCode;
                if (IsServiceRPCNotAavailable(errorCode))
                {
                    UpdateCancelLabel(errorCode);
                    return;
                }

                var responsePayload = Serialization<Response>.FromJson(responseString).Payload;
                if (responsePayload != null)
                {
                    JsonObject jsonObject = JsonObject.Parse(responsePayload);
                    JsonObject biosObject = jsonObject.GetNamedObject("bios");
                    String brand = biosObject.GetNamedString("brand");
                    // The case-insensitive comparison matches only a brand that is exactly "think"
                    // in any letter case.
                    isThink = String.Compare(brand, "think", true) == 0;
                    JsonObject osObject = jsonObject.GetNamedObject("os");
                    isSMode = osObject.GetNamedBoolean("isSmode");
                    JsonObject cpuObject = jsonObject.GetNamedObject("cpu");
                    string cpuType = cpuObject.GetNamedString("type").ToUpper();
                    // The ToUpper call plus an ignore-case comparison means only an exact "ARM64"
                    // type, in any letter case, marks the system as ARM.
                    isARM = String.Compare(cpuType, "ARM64", true) == 0;
                    LogUtil.Logger.Info($"SMode: {isSMode}, ARMSystem: {isARM}");
                }
            }
        }

        /// <summary>
        /// Reports Think battery information as supported when the battery service names an
        /// installed battery. There is no await inside, so it runs synchronously despite being
        /// declared async void.
        /// </summary>
        private static async void ThinkBatteryInformation()
        {
            try
            {
                // Uses a client created with Constants.VantageServiceAddinCallerToken instead of
                // the shared _rpcClient, and requests battery index 0 and battery ID 0.
                RpcClient client = new RpcClient(Constants.VantageServiceAddinCallerToken);
                var requestString = new Request
                {
                    Contract = "Evritra.ThinkPad.ThinkBatteryInformation",
                    Command = "getThinkPadBatteryInformationData",
                    Payload = new
                    {
                        BatteryIndex = 0,
                        BatteryID = 0
                    }.ToJson()
                };
                var responseString = client.MakeRequest(requestString.ToJson());

                if (responseString != null)
                {
                    int errorCode = Serialization<Response>.FromJson(responseString).ErrorCode;
                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode);
                        return;
                    }

                    var responsePayload = Serialization<Response>.FromJson(responseString).Payload;
                    if (responsePayload != null)
                    {
                        var jsonObject = JsonObject.Parse(responsePayload);
                        // Only a value other than -1 adds the key, and it is always set to "True".
                        // A value of -1 adds nothing, so the absence of the key is what signals no
                        // battery.
                        if ((int)jsonObject.GetNamedNumber("InstalledBatteryId") != -1)
                        {
                            _settingsDictionary.Add("Features.HardwareSettings.PowerPage.ThinkBatteryInformation", "True");
                        }
                    }

                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info($"ThinkBatteryInformation Exception: " + e.Message);
            }

        }

        /// <summary>
        /// Two-step query. The first call returns whether noise cancelling is available at all, and
        /// only a true answer triggers the status call. That status sets the earphone
        /// voiceprint-cancelling pair.
        /// </summary>
        private static void SmartEngineNoiseCancelling()
        {
            try
            {
                var requestString = new Request
                {
                    Contract = "Vantage.SmartNoiseCancelledAddin",
                    Command = "GetNoiseCancelledAbility",
                    Payload = ""
                };
                var responseString = _rpcClient.MakeRequest(requestString.ToJson());
                LogUtil.Logger.Info("Response for [" + requestString.Contract + "]: [" + requestString.Command + "]" + Environment.NewLine + "request:" + Environment.NewLine + requestString.Payload + "response:" + Environment.NewLine + responseString + Environment.NewLine);

                if (responseString != null)
                {
                    int errorCode = Serialization<Response>.FromJson(responseString).ErrorCode;
                    if (IsServiceRPCNotAavailable(errorCode))
                    {
                        UpdateCancelLabel(errorCode);
                        return;
                    }

                    var responsePayload = Serialization<Response>.FromJson(responseString).Payload;
                    if (responsePayload != null)
                    {
                        // bool.Parse accepts only "True"/"False" in any case, with surrounding
                        // whitespace allowed. Any other payload throws, and the catch below logs
                        // it without adding a pair.
                        if (bool.Parse(responsePayload))
                        {
                            var subRequest = new Request
                            {
                                Contract = "Vantage.SmartNoiseCancelledAddin",
                                Command = "GetNoiseCancelledStatus",
                                Payload = ""
                            };
                            var subResponseString = _rpcClient.MakeRequest(subRequest.ToJson());
                            if (subResponseString != null)
                            {
                                errorCode = Serialization<Response>.FromJson(subResponseString).ErrorCode;
                                if (IsServiceRPCNotAavailable(errorCode))
                                {
                                    UpdateCancelLabel(errorCode);
                                    return;
                                }

                                var subResponsePayload = Serialization<Response>.FromJson(subResponseString).Payload;
                                if (subResponsePayload != null)
                                {
                                    var subJsonObject = JsonObject.Parse(subResponsePayload);
                                    var llTwsMicMode = (int)subJsonObject.GetNamedNumber("TwsMicVoiceIDUIStatus");
                                    // A UI status of 0 means no pair is added. Any other number
                                    // records On or Off from IsMicModeVoiceID.
                                    if (llTwsMicMode != 0)
                                    {
                                        var bTwsMicVoiceIDMode = subJsonObject.GetNamedBoolean("IsMicModeVoiceID");
                                        _settingsDictionary.Add("Features.HardwareSettings.Audio.EarphoneTWS.VoiceprintCancelling", bTwsMicVoiceIDMode ? "On" : "Off");
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Info($"SmartEngineNoiseCancelling Exception: " + e.Message);
            }
        }
    }
}
