/*
 * Routes a request to a responder through a two-level table keyed first by contract name and then
 * by command name. HandleRequest looks up both keys and invokes the delegate found, passing the
 * full request. Each responder therefore tells its commands apart itself. An unmapped pair becomes
 * a 404 error response, and any exception becomes a response carrying the exception's HResult and
 * message. The same command name reaches different responders under different contracts:
 * "Get-Capability" under "SystemManagement.Camera" goes to CameraResponder, and under
 * "SystemManagement.AudioProfile" it goes to DolbyResponder.
 */
using System;
using System.Collections.Generic;
using Evritra.Modern.Contracts.AppScenario;
using Evritra.VantageService.Utilities.Contract;
using MultimediaAddin.ContractHandlers.AppScenario;
using MultimediaAddin.ContractHandlers.Camera;
using MultimediaAddin.ContractHandlers.Dolby;
using MultimediaAddin.ContractHandlers.Microphone;

namespace MultimediaAddin.Entry
{
    public static class RequestDispatcher
    {
        /// <summary>
        /// Every responder's HandleCommand must match this signature. The progress callback is
        /// optional and defaults to null.
        /// </summary>
        public delegate Response CommandHandler(Request request, Action<Response> progressCallback = null);

        /// <summary>
        /// Both levels use the default case-sensitive string comparer, so "get-capability" would
        /// not match "Get-Capability". Adding a command means adding a key under its contract.
        /// </summary>
        public static readonly Dictionary<string, Dictionary<string, CommandHandler>> ContractHandlerMap =
            new Dictionary<string, Dictionary<string, CommandHandler>>
            {
                ["SystemManagement.Audio"] = new Dictionary<string, CommandHandler>
                {
                    ["Get-Capability"] = MicrophoneResponder.HandleCommand,
                    ["Get-MicrophoneSettings"] = MicrophoneResponder.HandleCommand,
                    ["Set-MicrophoneSettings"] = MicrophoneResponder.HandleCommand,
                    ["AppPromotionSet"] = MicrophoneResponder.HandleCommand,
                    ["Get-MicMuteCapability"] = MicrophoneResponder.HandleCommand,
                    ["LaunchSettingPanel"] = MicrophoneResponder.HandleCommand,
                    ["Get-MicrophoneSettingsChanged"] = MicrophoneResponder.HandleCommand
                },
                ["SystemManagement.Camera"] = new Dictionary<string, CommandHandler>
                {
                    ["Get-Camera-Privacy"] = CameraResponder.HandleCommand,
                    ["Set-Camera-Privacy"] = CameraResponder.HandleCommand,
                    ["Get-CameraBGBlurSettings"] = CameraResponder.HandleCommand,
                    ["Set-CameraBGBlurSettings"] = CameraResponder.HandleCommand,
                    ["Get-Capability"] = CameraResponder.HandleCommand,
                    ["Get-CameraPermission"]=CameraResponder.HandleCommand,
                    ["Handle-AppUninstall"] = CameraResponder.HandleCommand
                },
                ["SystemManagement.AudioProfile"] = new Dictionary<string, CommandHandler>
                {
                    ["Get-Capability"] = DolbyResponder.HandleCommand,
                    ["Get-AudioProfileState"] = DolbyResponder.HandleCommand,
                    ["Get-AudioProfileStateChange"] = DolbyResponder.HandleCommand,
                    ["Set-AudioProfileState"] = DolbyResponder.HandleCommand,
                    ["Get-CapabilityMetrics"] = DolbyResponder.HandleCommand,
                    ["Get-DolbyConnection"] = DolbyResponder.HandleCommand,
                    ["Handle-AppUninstall"] = DolbyResponder.HandleCommand
                },
                [AppScenarioContractConstants.Get.EvritraAppScenarioPluginContractName] = new Dictionary<string, CommandHandler>
                {
                    [AppScenarioContractConstants.Get.CommandNameGetFeatureStatus] = AppScenarioResponder.HandleCommand,
                    [AppScenarioContractConstants.Get.CommandNameSetFeatureStatus] = AppScenarioResponder.HandleCommand
                }
            };

        public static Response HandleRequest(Request req, Action<Response> progressCallback = null)
        {
            try
            {
                // A null Contract or Command makes ContainsKey throw ArgumentNullException, and a
                // null req throws too. The catch below turns either into a response.
                if (ContractHandlerMap.ContainsKey(req.Contract) && ContractHandlerMap[req.Contract].ContainsKey(req.Command))
                {
                    return ContractHandlerMap[req.Contract][req.Command].Invoke(req, progressCallback);
                }

                // Example: Contract "SystemManagement.Audio" with Command "Set-Camera-Privacy"
                // gives ErrorDesc "SystemManagement.Audio-Set-Camera-Privacy is not supported" and
                // code 404.
                return new Response
                {
                    ErrorDesc = $"{req.Contract}-{req.Command} is not supported",
                    ErrorCode = 404,
                    Type = ResponseType.Error
                };
            }
            catch (Exception ex)
            {
                // Type is not set here, so it keeps Response's default, whereas the 404 branch
                // sets ResponseType.Error explicitly.
                return new Response
                {
                    ErrorCode = ex.HResult,
                    ErrorDesc = ex.Message,
                };
            }
        }
    }
}
