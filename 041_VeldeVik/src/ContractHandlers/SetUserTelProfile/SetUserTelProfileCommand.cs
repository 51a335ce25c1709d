/*
 * Relays the Set-UserTelProfile payload to the object CreateNewAddinInterface returns. The output
 * JSON is the payload on success, or ErrorDesc with the default error code when the call returns
 * false.
 */
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Contract;

namespace VeldeVik.ContractHandlers.SetUserTelProfile
{
    public class SetUserTelProfileCommand : AddinInterfaceProvider
    {
        public static Response Handle(string payload, System.Action<Response> progressCallback = null)
        {
            if(CreateNewAddinInterface().SetUserTelProfile(payload, out string outputJson))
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
