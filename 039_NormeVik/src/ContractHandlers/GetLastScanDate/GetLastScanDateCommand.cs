/*
 * Answers the last-scan-date request by building a LastScanService over
 * VantageServiceSettingsUtils and returning its result as a success response, with any exception
 * turned into an error response by ResponseUtilities.
 */
using System;
using Evritra.VantageService.Utilities.Contract;
using NormeVik.Core.Services;
using NormeVik.Engine.Services;
using NormeVik.Utils;

namespace NormeVik.ContractHandlers.GetLastScanDate
{
    public static class GetLastScanDateCommand
    {
        /// <summary>
        /// The payload and progress callback are accepted to fit the dispatcher's handler shape but
        /// are not read.
        /// </summary>
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            try
            {
                var lastScanService = new LastScanService(new VantageServiceSettingsUtils());
                var result = lastScanService.GetLastScanDate();
                return new Response { Type = ResponseType.success, Payload = result, ErrorDesc = "Success" };
            }
            catch (Exception e)
            {
                return ResponseUtilities.ExceptionMessageFactory(e);
            }
        }
    }
}
