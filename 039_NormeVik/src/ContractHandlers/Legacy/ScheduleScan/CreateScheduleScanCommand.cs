/*
 * Creates a scheduled scan from the payload with a new ScheduleScanService and returns the
 * service's result as a success response.
 */
using System;
using Evritra.VantageService.Utilities.Contract;
using NormeVik.Engine.Services;
using NormeVik.Engine.Utils;
using NormeVik.Utils;

namespace NormeVik.ContractHandlers.Legacy.ScheduleScan
{
    public class CreateScheduleScanCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            try
            {
                var result = new ScheduleScanService().CreateScheduleScan(payload);
                return new Response
                {
                    Type = ResponseType.success,
                    Payload = result,
                    ErrorDesc = "Success"
                };
            }
            catch (Exception e)
            {
                // Unlike the BaseContract-based handlers, this one passes the exception's HResult
                // to the error factory as a second argument.
                return ResponseUtilities.ExceptionMessageFactory(e, e.HResult);
            }
        }
    }
}
