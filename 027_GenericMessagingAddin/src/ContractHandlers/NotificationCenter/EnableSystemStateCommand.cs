/*
 * Turns on system notifications for the requesting client and reports the outcome as a lowercase
 * string. Handle does this unconditionally. HandleEx first parses the JSON payload and requires
 * version "2". It returns error code 1 when the payload object is missing or any exception is
 * thrown, and -1 when the version is wrong.
 */
namespace GenericMessagingAddin.ContractHandlers.NotificationCenter
{
    using System;
    using GenericMessagingAddin.PayloadTypes.NotificationCenterContract;
    using GenericMessagingAddin.Utilities;
    using Evritra.VantageService.Utilities.Contract;
    using Evritra.VantageService.Utilities.SerializeUtil;
    using Evritra.VantageService.Utilities.LogUtil;

    public class EnableSystemStateCommand
    {
        public static Response Handle(Request request, Action<Response> progressCallback = null)
        {
            // The payload is the helper's result converted with ToString and lowercased, so a .NET
            // boolean True is sent as "true"; request.Payload is never read here.
            return new Response
            {
                ErrorCode = 0,
                Payload = NotificationSettingsHelper.EnableSystemNotification(request.GetClientId()).ToString().ToLowerInvariant()
            };
        }

        public static Response HandleEx(Request request, Action<Response> progressCallback = null)
        {
            Logger.Info("Responding to Enable-SystemState");
            try
            {
                var enableSystemReq = Serialization<EnableSystemStateRequestEx>.FromJson(request.Payload);
                if (enableSystemReq == null)
                {
                    return new Response
                    {
                        ErrorCode = 1,
                        ErrorDesc = "Parameter is invalid.",
                        Type = ResponseType.Sync
                    };
                }

                // The null-conditional check treats a missing Version the same as a wrong one:
                // null, "1" and "2.0" all get -1, because Equals is an exact string match.
                if (enableSystemReq.Version?.Equals("2") != true)
                {
                    return new Response
                    {
                        ErrorCode = -1,
                        ErrorDesc = "Failed",
                        Payload = "Unrecognized version number",
                        Type = ResponseType.Sync
                    };
                }

                return new Response
                {
                    ErrorCode = 0,
                    Payload = NotificationSettingsHelper.EnableSystemNotification(request.GetClientId()).ToString().ToLowerInvariant()
                };
            }
            catch (Exception ex)
            {
                // Errors are only logged here; control then falls through to the same
                // parameter-invalid response used when the payload deserializes to null.
                Logger.Error($"Exception while Enable-SystemState ({request.Payload}). ErrMsg: {ex.Message}");
            }
            return new Response
            {
                ErrorCode = 1,
                ErrorDesc = "Parameter is invalid.",
                Type = ResponseType.Sync
            };
        }
    }
}
