/*
 * Reports the addin version and the current server mode in a success response.
 */
using System;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;
using NormeVik.Engine.Extensions;
using NormeVik.LdeApi;
using NormeVik.LdeApi.LdeApiManager;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Utils;
using NormeVik.Utils;

namespace NormeVik.ContractHandlers.GetAddinInfo
{
    public static class GetAddinInfoCommand
    {
        /// <summary>
        /// The version is read once, when the class is first used, and every call reuses it.
        /// </summary>
        private static string _addinVersion = AddinInfoUtils.GetAddinVersion();

        public static Response Handle(Request req, Action<Response> progressCallback = null)
        {
            try
            {
                var responsePayload = new AddinInformationResponse()
                {
                    AddinVersion = _addinVersion,
                    ServerMode = LdeApiManager.ServerInitMode.ToServerInitModeType()
                };

                return new Response()
                {
                    Type = ResponseType.Success,
                    Payload = responsePayload.ToJson(),
                    ErrorDesc = "Success"
                };
            }
            catch (Exception ex)
            {
                // Any exception thrown while building the payload is returned as an error response
                // rather than propagating.
                return ResponseUtilities.ExceptionMessageFactory(ex);
            }
        }
    }
}
