/*
 * Returns the contract version reported by the shared BaseContract as the response payload,
 * ignoring the request payload and mapping any exception to an error response through
 * ResponseUtilities.
 */
using System;
using Evritra.VantageService.Utilities.Contract;
using NormeVik.Engine.Modules;
using NormeVik.Utils;

namespace NormeVik.ContractHandlers.Legacy.GetContractVersion
{
    public static class GetContractVersionCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            try
            {
                return new Response { Payload = BaseContract.Instance.GetContractVersion() };
            }
            catch (Exception e)
            {
                return ResponseUtilities.ExceptionMessageFactory(e);
            }
        }
    }
}
