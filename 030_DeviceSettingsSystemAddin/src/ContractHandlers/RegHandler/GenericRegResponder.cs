/*
 * Dispatches registry contract commands by name to handlers, and serializes each handler's
 * SettingsResponse into the response payload. Each handler adds two settings, ErrorCode and
 * Status, and Status "1" means the agent call returned true. Unknown commands keep the empty
 * payload and get error code 404. Handlers catch and log their own exceptions, so failures show up
 * in the payload's settings while the outer ErrorCode stays 0.
 */
using DeviceSettingsSystemAddin.PayloadTypes;
using Evritra.VantageService.Utilities.Contract;
using System;
using System.Diagnostics.CodeAnalysis;


namespace DeviceSettingsSystemAddin.ContractHandlers.RegHandler
{
    public class GenericRegResponder
    {
        public static Response HandleCommand(Request request, Action<Response> reportProgress)
        {
            Evritra.VantageService.Utilities.LogUtil.Logger.Info("Generic Reg handle command " + request.Command);
            // The response defaults to success, and only the default branch overwrites ErrorCode
            // and ErrorDesc.
            Response res = new Response
            {
                ErrorCode = 0,
                ErrorDesc = "Succeed",
                Payload = String.Empty,
                Type = ResponseType.Single,
            };
            // Command names must match exactly, including case, because a string switch compares
            // ordinally.
            switch (request.Command)
            {
                case "Set-ForteMic":
                {
                    res.Payload = SetForteMic(request.Payload).ToJson();
                }
                    break;
                case "RegisterWidgetPath":
                {
                    res.Payload = RegisterWidgetPath(request.Payload).ToJson();
                }
                    break;
                case "UnRegisterWidgetPath":
                {
                    res.Payload = UnRegisterWidgetPath(request.Payload).ToJson();
                }
                    break;
                default:
                    res.ErrorCode = 404;
                    res.ErrorDesc = "CommandNotSupported";
                    break;
            }
            return res;
        }

        /// <summary>
        /// client sets mic
        /// </summary>
        /// <param name="payload"></param>
        private static SettingsResponse SetForteMic(string payload)
        {
            // ErrorCode starts at "-255" and Status at "0". A null payload returns before either
            // is added, so the caller receives an empty SettingList.
            SettingsResponse settingsResponse = new SettingsResponse();
            Setting errorCode = new Setting() { Key = "ErrorCode", Value = "-255"};
            Setting status = new Setting() { Key = "Status", Value = "0"} ;
            if (payload == null)
            {
                return settingsResponse;
            }
            try
            {
                // ErrorCode becomes "0" before the agent call. An exception then leaves ErrorCode
                // "0" and Status "0", whereas the widget handlers put the exception message into
                // ErrorCode.
                errorCode.Value = "0";
                var result = DolbyAudioAgent.SetForteMic(payload);
                status.Value = result ? "1" : "0";
            }
            catch (Exception e)
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Error("GetPrecisionTouchPad error " + e.Message);
            }
            // The order is always ErrorCode, then Status. A call returning true yields
            // [{ErrorCode,"0"},{Status,"1"}], and false yields Status "0".
            settingsResponse.SettingList.Add(errorCode);
            settingsResponse.SettingList.Add(status);
            return settingsResponse;
        }

        /// <summary>
        /// Registers a widget path through DeviceInfoAgent. Unlike SetForteMic, a null payload
        /// still returns both settings, with ErrorCode "-255" and Status "0".
        /// </summary>
        private static SettingsResponse RegisterWidgetPath(string payload)
        {
            SettingsResponse settingsResponse = new SettingsResponse();
            Setting errorCode = new Setting() { Key = "ErrorCode", Value = "-255"};
            Setting status = new Setting() { Key = "Status", Value = "0"} ;
            try
            {
                if (payload != null)
                {
                    // Get result returned from DeviceInfoAgent()
                    var result = DeviceInfoAgent.RegisterWidgetPath(payload);
                    // Fill in settingsResponse
                    status.Value = result ? "1" : "0";
                    // This line is reached only when the agent call returns without throwing, so
                    // ErrorCode "0" means the call completed and Status carries its result.
                    errorCode.Value = "0";
                }
            }
            catch (Exception e)
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Error("RegisterWidgetPath exception: " + e.Message);
                // On exception, ErrorCode holds the exception message text instead of a number,
                // and Status stays "0".
                errorCode.Value = e.Message;
            }
            settingsResponse.SettingList.Add(errorCode);
            settingsResponse.SettingList.Add(status);
            return settingsResponse;
        }
        
        /// <summary>
        /// Works the same way as RegisterWidgetPath, but calls
        /// DeviceInfoAgent.UnRegisterWidgetPath, with the same ErrorCode and Status encoding.
        /// </summary>
        private static SettingsResponse UnRegisterWidgetPath(string payload)
        {
            SettingsResponse settingsResponse = new SettingsResponse();
            Setting errorCode = new Setting() { Key = "ErrorCode", Value = "-255"};
            Setting status = new Setting() { Key = "Status", Value = "0"} ;
            try
            {
                if (payload != null)
                {
                    // Get result returned from DeviceInfoAgent()
                    var result = DeviceInfoAgent.UnRegisterWidgetPath(payload);
                    // Fill in settingsResponse
                    status.Value = result ? "1" : "0";
                    errorCode.Value = "0";
                }
            }
            catch (Exception e)
            {
                Evritra.VantageService.Utilities.LogUtil.Logger.Error("UnRegisterWidgetPath exception: " + e.Message);
                errorCode.Value = e.Message;
            }
            settingsResponse.SettingList.Add(errorCode);
            settingsResponse.SettingList.Add(status);
            return settingsResponse;
        }
    }
}
