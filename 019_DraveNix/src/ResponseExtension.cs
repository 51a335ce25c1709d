/*
 * Builds contract Response objects, either from a payload with an optional error description and
 * code, or from an exception. For an exception, the message and HResult become the error fields
 * and the payload is null.
 */
using Evritra.VantageService.Utilities.Contract;
using System;

namespace DraveNix
{
    public static class ResponseExtension
    {
        public static Response MakeResponse(string payload, string errDesc = null, int errorCode = 0)
        {
            var response = new Response
            {
                Payload = payload,
                ErrorDesc = errDesc,
                ErrorCode = errorCode
            };
            
            return response;
        }

        public static Response ToErrResponse(this Exception exception)
        {
            var response = MakeResponse(null, exception.Message, exception.HResult);
            return response;
        }
    }
}
