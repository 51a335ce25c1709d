/*
 * Routes camera requests by command name to the CameraAccess singleton (Instannce) and wraps each
 * result in a Response. HandleCommand starts from a success response and only fills Payload with
 * the string CameraAccess returns. For any known command, ErrorCode therefore stays 0 whatever
 * that string says, so any failure must be signalled inside the payload. Exceptions from
 * CameraAccess are not caught here and reach the caller.
 */
using System;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.Definitions;
using Evritra.VantageService.Utilities.Language;
using Evritra.VantageService.Utilities.LogUtil;

namespace MultimediaAddin.ContractHandlers.Camera
{
    public class CameraResponder
    {
        public static Response HandleCommand(Request request, Action<Response> reportProgress)
        {
            var response = new Response
            {
                ErrorCode = 0,
                ErrorDesc = "Succeed",
                Payload = string.Empty,
                Type = ResponseType.Result
            };

            // Matching is exact and case-sensitive. An unknown command keeps the empty payload and
            // gets ErrorCode 404 with CommandNotSupported.
            switch (request.Command)
            {
                case "Get-Camera-Privacy":
                    response.Payload = GetCameraPrivacy(request.Payload);
                    break;
                case "Set-Camera-Privacy":
                    response.Payload = SetCameraPrivacy(request.Payload);
                    break;
                case "Get-CameraBGBlurSettings":
                    response.Payload = GetCameraBGBlur(request.Payload);
                    break;
                case "Set-CameraBGBlurSettings":
                    response.Payload = SetCameraBGBlur(request.Payload);
                    break;
                case "Get-Capability":
                    response.Payload = GetCameraCapabilities(request.Payload);
                    break;
                case "Get-CameraPermission":
                    response.Payload = GetCameraPermission(request.Payload);
                    break;
                case "Handle-AppUninstall":
                    // Despite the Async name, this call returns a string synchronously, like the
                    // other branches.
                    response.Payload = RestoreDefaultAsync(request.Payload);
                    break;
                default:
                    response.ErrorCode = 404;
                    response.ErrorDesc = "CommandNotSupported";
                    break;
            }

            return response;
        }

        /// <summary>
        /// Each private wrapper forwards the raw request payload unchanged to the CameraAccess
        /// method of the same name and returns its string result as it is.
        /// </summary>
        private static string GetCameraPrivacy(string request)
        {
            return CameraAccess.Instannce.GetCameraPrivacy(request);
        }

        private static string SetCameraPrivacy(string request)
        {
            return CameraAccess.Instannce.SetCameraPrivacy(request);
        }

        private static string GetCameraBGBlur(string request)
        {
            return CameraAccess.Instannce.GetCameraBGBlur(request);
        }

        private static string SetCameraBGBlur(string request)
        {
            return CameraAccess.Instannce.SetCameraBGBlur(request);
        }

        private static string GetCameraCapabilities(string request)
        {
            return CameraAccess.Instannce.GetCameraCapabilities(request);
        }

        private static string GetCameraPermission(string request)
        {
            return CameraAccess.Instannce.GetCameraPermission(request);
        }

        private static string RestoreDefaultAsync(string request)
        {
            return CameraAccess.Instannce.RestoreDefaultAsync(request);
        }
    }
}
