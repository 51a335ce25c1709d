/*
 * Deletes a scheduled scan described by the payload using a new ScheduleScanService and returns
 * the resulting string as a success response.
 */
using System;
using Evritra.VantageService.Utilities.Contract;
using NormeVik.Engine.Services;
using NormeVik.Engine.Utils;
using NormeVik.Utils;

namespace NormeVik.ContractHandlers.Legacy.ScheduleScan
{
    public class DeleteScheduleScanCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            try
            {
                string result = new ScheduleScanService().DeleteScheduleScan(payload);
                return new Response
                {
                    Type = ResponseType.success,
                    Payload = result,
                    ErrorDesc = "Success"
                };
            }
            catch (Exception e)
            {
                // The exception's HResult is passed to the error factory as a second argument, as
                // in the other schedule-scan handlers.
                return ResponseUtilities.ExceptionMessageFactory(e, e.HResult);
            }
        }
    }
}
