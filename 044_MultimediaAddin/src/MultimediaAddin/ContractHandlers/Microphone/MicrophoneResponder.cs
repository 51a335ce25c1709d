/*
 * Dispatches microphone contract requests by command name to static helpers. These delegate to the
 * shared AudioAccess.Instannce object and serialize its reply as JSON into the response payload.
 * Every response starts as a success with an empty payload, and only an unrecognized command
 * changes the error fields. The two setter commands parse the request payload first. When there is
 * nothing to apply, they answer with a single errorcode setting of "0" instead of calling
 * AudioAccess.
 */
using System;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;
using MultimediaAddin.PayloadTypes;
using MultimediaAddin.PayloadTypes.Microphone;
using Evritra.VantageService.Utilities.SerializeUtil;
using Debug = System.Diagnostics.Debug;
using Microsoft.Win32;
using System.Management;
using System.Diagnostics;
using CoreAudioApi;
using CoreAudioApi.Interfaces;

namespace MultimediaAddin.ContractHandlers.Microphone
{
    /// <summary>
    /// Holds no state: the constructor does nothing and every handler is static.
    /// </summary>
    class MicrophoneResponder
    {
        public MicrophoneResponder()
        {

        }

        /// <summary>
        /// Builds a response for every command. Success defaults to ErrorCode 0, "Succeed", Type
        /// Html and an empty payload, so each case only fills Payload.
        /// </summary>
        public static Response HandleCommand(Request request, Action<Response> reportProgress)
        {
            Response response = new Response() { ErrorCode = 0, ErrorDesc = "Succeed", Payload = string.Empty, Type = ResponseType.Html };

            // Command names are matched exactly and case-sensitively. For example,
            // "get-capability" falls to the default branch and returns 404 "CommandNotSupported"
            // with an empty payload.
            switch (request.Command)
            {
                case "Get-Capability":
                    response.Payload = GetCapability().ToJson();
                    break;
                case "Get-MicrophoneSettings":
                    response.Payload = GetMicrophoneSettings().ToJson();
                    break;
                case "Set-MicrophoneSettings":
                    response.Payload = SetMicrophoneSettings(request.Payload).ToJson();
                    break;
                case "AppPromotionSet":
                    response.Payload = AppPromotionSet(request.Payload).ToJson();
                    break;
                case "Get-MicMuteCapability":
                    response.Payload = GetMicMuteCapability().ToJson();
                    break;
                case "LaunchSettingPanel":
                    response.Payload = LaunchSettingPanel().ToJson();
                    break;
                case "Get-MicrophoneSettingsChanged":
                    // Only the settings the listener saw change since the last call.
                    response.Payload = AudioAccess.Instannce.MicrophoneSettingsChanged().ToJson();
                    break;
                default:
                    response.ErrorCode = 404;
                    response.ErrorDesc = "CommandNotSupported";
                    break;
            }

            return response;

        }


        private static CapabilityResponse GetCapability()
        {
            LogUtil.Logger.Info("Microphone Get Capability");

            return AudioAccess.Instannce.GetCapability();
        }

        private static MicrophoneSettingsResponse GetMicrophoneSettings()
        {
            LogUtil.Logger.Info("Microphone GetMicrophoneSettings");

            return AudioAccess.Instannce.MicrophoneSettings();
        }

        /// <summary>
        /// Returns AudioAccess's result only when the payload deserializes and its first
        /// SettingList holds at least one Setting. Otherwise it returns a fallback response
        /// carrying a single errorcode/"0" setting.
        /// </summary>
        private static MicrophoneSettingsResponse SetMicrophoneSettings(string payload)
        {
            LogUtil.Logger.Info("Microphone SetMicrophoneSettings");

            MicrophoneSettingsResponse result = null;

            var req = Serialization<MicrophoneSettingsRequest>.FromJson(payload);

            // Only SettingList[0] is inspected, so a payload whose first list is empty counts as
            // empty even when later lists have settings.
            if (null != req && req.SettingList.Count > 0 && req.SettingList[0].Setting.Count > 0)
            {
                result = AudioAccess.Instannce.SetMicrophone(req);
            }
            else
            {
                // The fallback has the same shape as a real response, one SettingList holding one
                // Setting, so callers can read SettingList[0] either way.
                Setting set = new Setting();
                set.Key = "errorcode";
                set.Value = "0";
                result = new MicrophoneSettingsResponse();
                result.SettingList.Add(new SettingList());
                result.SettingList[0].Setting.Add(set);
            }

            return result;
        }


        /// <summary>
        /// Uses the same guard and fallback as SetMicrophoneSettings, but passes a non-empty
        /// request to AudioAccess.Instannce.AppPromotionSet.
        /// </summary>
        private static MicrophoneSettingsResponse AppPromotionSet(string payload)
        {
            LogUtil.Logger.Info("Microphone AppPromotionSet");

            MicrophoneSettingsResponse result = null;

            var req = Serialization<MicrophoneSettingsRequest>.FromJson(payload);

            if (null != req && req.SettingList.Count > 0 && req.SettingList[0].Setting.Count > 0)
            {
                result = AudioAccess.Instannce.AppPromotionSet(req);
            }
            else
            {
                Setting set = new Setting();
                set.Key = "errorcode";
                set.Value = "0";
                result = new MicrophoneSettingsResponse();
                result.SettingList.Add(new SettingList());
                result.SettingList[0].Setting.Add(set);
            }



            return result;
        }

        private static CapabilityResponse GetMicMuteCapability()
        {
            LogUtil.Logger.Info("Microphone GetMicMuteCapability");

            return AudioAccess.Instannce.GetMicMuteCapability();
        }

        private static MicMuteSettingResponse LaunchSettingPanel()
        {
            LogUtil.Logger.Info("Microphone LaunchSettingPanel");

            return AudioAccess.Instannce.LaunchSettingPanel();
        }
    }
}
