/*
 * Lists devices for bad-sector recovery through the shared BaseContract, which returns a result
 * code together with a string.
 */
using System;
using Evritra.VantageService.Utilities.Contract;
using NormeVik.Engine.Modules;
using NormeVik.Utils;

namespace NormeVik.ContractHandlers.Legacy.GetDevicesRecoverBadSectors
{
    public static class GetDevicesRecoverBadSectorsCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            try
            {
                var (resultCode, response) = BaseContract.Instance.GetDevicesRecoverBadSectors();
                // A result code of 1 marks failure, and the returned string becomes the exception
                // message of the error response; any other code sends the string back as the
                // payload.
                if (resultCode.Equals(1))
                {
                    return ResponseUtilities.ExceptionMessageFactory(new Exception(response));
                }
                return new Response { Payload = response };
            }
            catch (Exception e)
            {
                return ResponseUtilities.ExceptionMessageFactory(e);
            }
        }
    }
}
