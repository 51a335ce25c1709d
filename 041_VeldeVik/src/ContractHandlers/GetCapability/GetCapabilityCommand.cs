/*
 * Handles Get-Capability by calling the object CreateNewAddinInterface returns. On true its output
 * JSON is the payload; on false that text becomes ErrorDesc with the default error code.
 */
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;

namespace VeldeVik.ContractHandlers.GetCapability
{
    public class GetCapabilityCommand : AddinInterfaceProvider
    {
        public static Response Handle(string payload, System.Action<Response> progressCallback = null)
        {
            if(CreateNewAddinInterface().GetCapability(payload, out string outputJson))
            {
                return new Response { Payload = outputJson };
            }
            else
            {
                return new Response { ErrorCode = Constants.DefaultErrorCode, ErrorDesc = outputJson };
            }
        }
    }
}
