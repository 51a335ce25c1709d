/*
 * Cancels the running scan through the shared BaseContract instance and wraps the returned status
 * string in a success response; any exception becomes an error response via ResponseUtilities.
 */
using System;
using Evritra.VantageService.Utilities.Contract;
using NormeVik.Engine.Modules;
using NormeVik.Utils;

namespace NormeVik.ContractHandlers.Legacy.CancelScan
{
    public static class CancelScanCommand
    {
        /// <summary>
        /// The payload and progress callback are not read here.
        /// </summary>
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            try
            {
                string status = BaseContract.Instance.CancelScan(false);
                return new Response { Type = ResponseType.success, Payload = status, ErrorDesc = "Success" };
            }
            catch (Exception e)
            {
                return ResponseUtilities.ExceptionMessageFactory(e);
            }
        }
    }
}
