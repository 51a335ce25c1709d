/*
 * Handles a request to switch the server mode. It parses the JSON payload, asks the
 * ServerInitModeService singleton which mode comes next for the requested mode and the calling
 * client, and applies that mode through the LdeApiManager singleton. Any exception along the way
 * becomes an error response instead of propagating.
 */
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.SerializeUtil;
using NormeVik.Core.DataTypes.ChangeServerMode;
using NormeVik.Services;
using NormeVik.Utils;
using System;

namespace NormeVik.ContractHandlers.ChangeServerMode
{
    public static class ChangeServerModeCommand
    {
        public static Response Handle(Request req, Action<Response> progressCallback = null)
        {
            try
            {
                var request = Serialization<ChangeServerModeRequest>.FromJson(req.Payload ?? string.Empty);
                // The null-conditional means a payload that parses to null still reaches the
                // service, with a null requested mode.
                var nextServerInitMode = ServerInitModeService.GetInstance().NextServerInitMode(request?.NextServerInitMode, req.ClientId);
                LdeApi.LdeApiManager.LdeApiManager.GetInstance().ChangeServerMode(nextServerInitMode);

                var responsePayload = new ChangeServerModeResponse()
                {
                    Success = true
                };
                var returnResponse = new Response
                {
                    Type = ResponseType.Success,
                    Payload = responsePayload.ToJson(),
                    ErrorDesc = "Success"
                };
                return returnResponse;
            }
            catch (Exception ex)
            {
                return ResponseUtilities.ExceptionMessageFactory(ex);
            }
        }
    }
}
