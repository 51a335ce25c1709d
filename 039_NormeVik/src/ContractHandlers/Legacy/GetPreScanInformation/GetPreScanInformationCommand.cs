/*
 * Fetches pre-scan information from the shared BaseContract for the given payload and waits on the
 * task. It returns the result with a Success description, or an error response from
 * ResponseUtilities if anything throws.
 */
using System;
using Evritra.VantageService.Utilities.Contract;
using NormeVik.Engine.Modules;
using NormeVik.Utils;

namespace NormeVik.ContractHandlers.Legacy.GetPreScanInformation
{
    public static class GetPreScanInformationCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            try
            {
                var getPreScanInformationTask = BaseContract.Instance.GetPreScanInformation(payload);
                return new Response { ErrorDesc = "Success", Payload = getPreScanInformationTask.Result };
            }
            catch (Exception e)
            {
                return ResponseUtilities.ExceptionMessageFactory(e);
            }
        }
    }
}
