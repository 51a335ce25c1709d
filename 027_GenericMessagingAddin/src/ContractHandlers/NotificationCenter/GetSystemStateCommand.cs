/*
 * Answers system-state requests with the client's system notification settings, looked up by the
 * request's client ID and returned as the payload string. Handle answers without reading the
 * payload, while HandleEx first parses the JSON payload and answers only when Version is exactly
 * "2". Null models and parse exceptions give ErrorCode 1; a wrong version gives -1.
 */
using GenericMessagingAddin.PayloadTypes.NotificationCenterContract;
using GenericMessagingAddin.Utilities;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.LogUtil;
using System;

namespace GenericMessagingAddin.ContractHandlers.NotificationCenter
{
    public class GetSystemStateCommand
    {

        /// <summary>
        /// Handle old request
        /// </summary>
        public static Response Handle(Request request, Action<Response> progressCallback = null)
        {
            // Nothing here validates input or catches exceptions, so a failure in the settings
            // lookup propagates to the caller.
            return new Response
            {
                ErrorCode = 0,
                Payload = NotificationSettingsHelper.GetSystemNotificationSettings(request.GetClientId()).ToString()
            };
        }

        /// <summary>
        /// Handle new request with version 2
        /// </summary>
        public static Response HandleEx(Request request, Action<Response> progressCallback = null)
        {
            Logger.Info("Responding to Get-SystemState");

            try
            {                
                // If deserialization throws, the catch below logs it and the method returns the
                // same ErrorCode 1 response as a null model.
                var requestModel = SerializeUtil.Serialization<GetSystemStateRequestEx>.FromJson(request.Payload);
                if (requestModel == null)
                {
                    // Invalid payload
                    return new Response()
                    {
                        ErrorCode = 1,
                        ErrorDesc = "Parameter is invalid.",
                        Type = ResponseType.Error
                    };
                }
                // The null-conditional also rejects a missing Version, since null is not true; the
                // comparison is by string, so "02" or "2.0" fail too.
                if (requestModel.Version?.Equals("2") != true)
                {
                    // only version 2 is supported
                    return new Response()
                    {
                        ErrorCode = -1,
                        ErrorDesc = "Failed",
                        Payload = "Unrecognized version number",
                        Type = ResponseType.Error
                    };
                }

                return new Response
                {
                    ErrorCode = 0,
                    Payload = NotificationSettingsHelper.GetSystemNotificationSettings(request.GetClientId()).ToString()
                };

            }
            catch (Exception ex)
            {
                Logger.Error($"Exception while Get-SystemState ({request.Payload}). ErrMsg: {ex.Message}");
            }

            return new Response()
            {
                ErrorCode = 1,
                ErrorDesc = "Parameter is invalid.",
                Type = ResponseType.Error
            };
        }
    }
}
