/*
 * Queries scan status from the shared BaseContract using the request payload and waits on the
 * returned task. It returns the task's result as a success response, and any exception, including
 * a faulted task, goes through ResponseUtilities.
 */
using System;
using Evritra.VantageService.Utilities.Contract;
using NormeVik.Engine.Modules;
using NormeVik.Utils;

namespace NormeVik.ContractHandlers.Legacy.GetStatus
{
    public static class GetStatusCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            try
            {
                var getStatusTask = BaseContract.Instance.GetStatus(payload);
                return new Response
                {
                    Type = ResponseType.success,
                    Payload = getStatusTask.Result,
                    ErrorDesc = "Success"
                };
            }
            catch (Exception e)
            {
                return ResponseUtilities.ExceptionMessageFactory(e);
            }
        }
    }

}
