/*
 * Handles super resolution requests: reporting capability and state, switching the feature on or
 * off, and storing a rating. Each command maps to a helper that gets the agent through
 * SuperResolutionAgent.GetInstance and reads or writes feature-state keys such as SRState, Score
 * and Level. The helper then returns a SettingsResponse serialized as the payload. Enabling and
 * disabling first persist SRState and only then start or stop the feature through the agent.
 * Unknown commands return CommandNotSupported with an empty payload.
 */
using DeviceSettingsSystemAddin.Helper;
using DeviceSettingsSystemAddin.PayloadTypes;
using DeviceSettingsSystemAddin.PayloadTypes.SuperResolution;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;
using System;
using System.Collections.Generic;

namespace DeviceSettingsSystemAddin.ContractHandlers.WMIHandler.SuperResolution
{
    public class SuperResolutionResponder
    {

        /// <summary>
        /// 根据命令返回对应SR(Super Resolution)功能状态
        /// </summary>
        public static Response HandleCommand(Request request, Action<Response> reportProgress)
        {
            LogUtil.Logger.Info($"SR handle command {request.Command}");
            Response response = new Response
            {
                ErrorCode = 0,
                ErrorDesc = "Succeed",
                Payload = string.Empty,
                Type = ResponseType.Sync
            };

            // Only SetSRRatingCommand reads request.Payload, and reportProgress is never used
            // because every response is synchronous.
            switch (request.Command)
            {
                case DeviceSettings.GetCapabilityCommand:
                    response.Payload = GetCapability().ToJson();
                    break;
                case DeviceSettings.EnableFeatureStateCommand:
                    response.Payload = EnableFeature().ToJson();
                    break;
                case DeviceSettings.DisableFeatureStateCommand:
                    response.Payload = DisableFeature().ToJson();
                    break;
                case DeviceSettings.SetSRRatingCommand:
                    response.Payload = SetRating(request.Payload).ToJson();
                    break;
                default:
                    response.ErrorCode = (int)MethodResult.CommandNotSupported;
                    response.ErrorDesc = "CommandNotSupported";
                    break;
            }


            return response;
        }

        private static SettingsResponse GetCapability()
        {
            var response = new SettingsResponse();

            // Defaults are a failure code, Supported "0", mode "0" and player list "none". The
            // error code switches to Success before any agent call, so a later exception still
            // reports Success with whatever values were set so far.
            var cmdRetCode = new Setting { Key = DeviceSettings.ErrorCodeToString(), Value = ((int)MethodResult.OperationFailed).ToString() };
            var isSupported = new Setting { Key = DeviceSettings.Supported, Value = "0" };
            var currentMode = new Setting { Key = DeviceSettings.CurrentMode, Value = "0" };
            var playerList = new Setting() { Key = "PlayerList", Value = "none" };
            try
            {
                cmdRetCode.Value = ((int)MethodResult.Success).ToString();
                // Support is reported from the agent even on ARM; only the state and rating reads
                // are skipped there, which leaves the mode at "0".
                var isArm = Processor.IsARMArchitecture();
                var sr = SuperResolutionAgent.GetInstance();
                var isSupportSR = sr.GetLocalIsSupported();
                isSupported.Value = isSupportSR ? "1" : "0";
                if (isArm)
                {
                    LogUtil.Logger.Error("This is ARM architecture. Not support SR now");
                }
                else
                {
                    if (isSupportSR)
                    {
                        var currentState = sr.GetFeatureState(new string[] { "SRState", "Score", "Level" });

                        if (currentState.ContainsKey("SRState"))
                        {
                            currentMode.Value = currentState["SRState"].ToString();
                        }
                        // A missing or unparsable Score or Level stays 0, since TryParse writes 0
                        // on failure.
                        int score = 0, level = 0;
                        if (currentState.ContainsKey("Score"))
                        {
                            var success = int.TryParse(currentState["Score"].ToString(), out score);
                        }

                        if (currentState.ContainsKey("Level"))
                        {
                            var success = int.TryParse(currentState["Level"].ToString(), out level);
                        }
                        // A rating is added only when both values are non-zero, e.g. Score 4 and
                        // Level 2 add a Rating setting, while Score 4 with Level 0 adds none. The
                        // Rating entry goes in before the four fixed settings, so it comes first
                        // in the list.
                        if (score != 0 && level != 0)
                        {
                            SRRating srRating = new SRRating() { Score = score, Level = level };
                            Setting ratingSetting = new Setting { Key = "Rating", Value = Newtonsoft.Json.JsonConvert.SerializeObject(srRating) };
                            response.SettingList.Add(ratingSetting);
                        }                        
                    }
                }
                // The player list is read on both the ARM and the non-ARM path, unless an earlier
                // call threw.
                playerList.Value = sr.GetSupportedPlayerListString();
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"SR:SuperResolutionResponder GetCapability exception {e.Message}");
            }

            response.SettingList.Add(cmdRetCode);
            response.SettingList.Add(isSupported);
            response.SettingList.Add(currentMode);
            response.SettingList.Add(playerList);

            return response;
        }

        private static SettingsResponse EnableFeature()
        {
            return SetFeatureSettings(true);
        }

        private static SettingsResponse DisableFeature()
        {
            return SetFeatureSettings(false);
        }

        private static SettingsResponse SetFeatureSettings(bool enable)
        {
            SettingsResponse res = new SettingsResponse();
            // Stays OperationFailed if any agent call throws, and becomes NotSupport when
            // SetFeatureState returns false.
            var cmdRetCode = new Setting { Key = DeviceSettings.ErrorCodeToString(), Value = ((int)MethodResult.OperationFailed).ToString() };
            try
            {
                var sr = SuperResolutionAgent.GetInstance();
                sr.GetCpuPlatform();
                // SRState is stored as the string "1" or "0", the form GetCapability copies back
                // into the current mode.
                var editState = new Dictionary<string, object> { { "SRState", enable ? "1" : "0" } };
                // The state is persisted before the feature is switched; if persisting fails,
                // neither EnableSR nor DisableSR is called.
                if (sr.SetFeatureState(editState))
                {
                    if (enable)
                    {
                        sr.EnableSR();
                        LogUtil.Logger.Info("CheckSrStatus #5");
                        sr.CheckSrStatus(true);
                    }
                    else
                    {
                        sr.DisableSR();
                    }
                    cmdRetCode.Value = ((int)MethodResult.Success).ToString();
                }
                else
                {
                    cmdRetCode.Value = ((int)MethodResult.NotSupport).ToString();
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error($"SR:SuperResolutionResponder SetFeatureSettings error: {e.Message}");
            }

            res.SettingList.Add(cmdRetCode);
            return res;
        }

        private static SettingsResponse SetRating(string payload)
        {
            SettingsResponse res = new SettingsResponse();
            // Starts as Success and becomes OperationFailed only on an exception, such as
            // malformed JSON or a payload of "null" that deserializes to null. The boolean
            // returned by SetFeatureState does not affect it.
            var cmdRetCode = new Setting { Key = DeviceSettings.ErrorCodeToString(), Value = ((int)MethodResult.Success).ToString() };
            try
            {
                SRRating srRating = Newtonsoft.Json.JsonConvert.DeserializeObject<SRRating>(payload);              
                var sr = SuperResolutionAgent.GetInstance();
                // Score and Level are written together as integers, the same keys GetCapability
                // reads back with TryParse.
                var setSrRating = new Dictionary<string, object> { { "Score", srRating.Score }, { "Level", srRating.Level } };
                sr.SetFeatureState(setSrRating);
            }
            catch (Exception e)
            {
                cmdRetCode.Value = ((int)MethodResult.OperationFailed).ToString();
                LogUtil.Logger.Error($"SR SetRating error {e.Message}");
            }

            res.SettingList.Add(cmdRetCode);
            return res;
        }
    }
}
