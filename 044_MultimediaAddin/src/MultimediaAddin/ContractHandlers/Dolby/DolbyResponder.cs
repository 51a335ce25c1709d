/*
 * Dispatches contract commands. HandleCommand logs the command and payload, matches the command
 * name, and forwards the payload and progress callback to the matching method on the DolbyAccess
 * singleton. Each private wrapper uses ?., so when DolbyAccess.GetInstance returns null the
 * command answers null instead of throwing. Every response except Get-DolbyConnection's is passed
 * through DolbyHelper.FormatResponseLogger with its command name before being returned.
 */
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;
using MultimediaAddin.ContractHandlers.Dolby.DolbyAudio;
using System;

namespace MultimediaAddin.ContractHandlers.Dolby
{
    public class DolbyResponder
    {
        /// <summary>
        /// Matching uses case-sensitive string equality, so "get-capability" falls to the default
        /// branch. The first command that reaches DolbyAccess also triggers its one-time registry
        /// transfer inside construction.
        /// </summary>
        public static Response HandleCommand(Request request, Action<Response> reportProgress)
        {
            LogUtil.Logger.Info(request.Command);
            LogUtil.Logger.Info(request.Payload);
            switch (request.Command)
            {
                case "Get-Capability":
                    {
                        Response responeMsg = GetCapability(request.Payload, reportProgress);
                        DolbyHelper.FormatResponseLogger(responeMsg, "Get-Capability");
                        return responeMsg;
                    }
                case "Get-AudioProfileState":
                    {
                        Response responeMsg = GetAudioProfileState(request.Payload, reportProgress);
                        DolbyHelper.FormatResponseLogger(responeMsg, "Get-AudioProfileState");
                        return responeMsg;
                    }
                case "Get-AudioProfileStateChange":
                    {
                        Response responeMsg = GetAudioProfileStateChange(request.Payload, reportProgress);
                        DolbyHelper.FormatResponseLogger(responeMsg, "Get-AudioProfileStateChange");
                        return responeMsg;
                    }
                case "Get-CapabilityMetrics":
                    {
                        Response responeMsg = GetCapabilityMetrics(request.Payload, reportProgress);
                        DolbyHelper.FormatResponseLogger(responeMsg, "Get-CapabilityMetrics");
                        return responeMsg;
                    }
                case "Set-AudioProfileState":
                    {
                        Response responeMsg = SetAudioProfileState(request.Payload, reportProgress);
                        DolbyHelper.FormatResponseLogger(responeMsg, "Set-AudioProfileState");
                        return responeMsg;
                    }
                case "Handle-AppUninstall":
                    {
                        Response responeMsg = HandleAppUninstall(request.Payload, reportProgress);
                        DolbyHelper.FormatResponseLogger(responeMsg, "Handle-AppUninstall");
                        return responeMsg;
                    }
                // Returned without FormatResponseLogger. The call blocks until the connection loop
                // in DolbyAccess ends, so the handling thread is held for the whole life of the
                // request.
                case "Get-DolbyConnection":
                    {
                        return GetDolbyConnection(request.Payload, reportProgress);
                    }
                // Unknown commands are logged and still answered with success and an empty
                // payload, the same response Handle-AppUninstall gives. A caller therefore cannot
                // tell an unsupported command from a handled one by the response alone.
                default:
                    LogUtil.Logger.Info("default");
                    LogUtil.Logger.Info("?????????????????");
                    LogUtil.Logger.Info(request.Command);
                    LogUtil.Logger.Info(request.Payload);
                    return new Response()
                    {
                        ErrorCode = 0,
                        ErrorDesc = "Succeed",
                        Payload = string.Empty,
                        Type = ResponseType.Success,
                    };
            }
        }

        /// <summary>
        /// Each wrapper returns the DolbyAccess result unchanged, or null when GetInstance yields
        /// null.
        /// </summary>
        private static Response GetCapability(string payload, Action<Response> reportProgress)
        {
            return DolbyAccess.GetInstance()?.GetCapability(payload, reportProgress);
        }

        private static Response GetAudioProfileState(string payload, Action<Response> reportProgress)
        {
            return DolbyAccess.GetInstance()?.GetAudioProfileState(payload, reportProgress);
        }
        private static Response GetAudioProfileStateChange(string payload, Action<Response> reportProgress)
        {
            return DolbyAccess.GetInstance()?.GetAudioProfileStateChange(payload, reportProgress);
        }

        private static Response GetCapabilityMetrics(string payload, Action<Response> reportProgress)
        {
            return DolbyAccess.GetInstance()?.GetCapabilityMetrics(payload, reportProgress);
        }

        private static Response SetAudioProfileState(string payload, Action<Response> reportProgress)
        {
            return DolbyAccess.GetInstance()?.SetAudioProfileState(payload, reportProgress);
        }

        private static Response HandleAppUninstall(string payload, Action<Response> reportProgress)
        {
            return DolbyAccess.GetInstance()?.HandleAppUninstall(payload, reportProgress);
        }

        private static Response GetDolbyConnection(string payload, Action<Response> reportProgress)
        {
            return DolbyAccess.GetInstance()?.GetDolbyConnection(payload, reportProgress);
        }
    }
}
