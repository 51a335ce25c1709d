/*
 * Starts bad-sector recovery on the shared BaseContract with the request payload and progress
 * callback, then waits on the returned task so the response carries its finished result.
 */
using System;
using Evritra.VantageService.Utilities.Contract;
using NormeVik.Engine.Modules;
using NormeVik.Utils;

namespace NormeVik.ContractHandlers.Legacy.DoRecoverBadSectors
{
    public static class DoRecoverBadSectorsCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            try
            {
                var doBadSectorsRecoveryTask = BaseContract.Instance.DoRecoverBadSectors(payload, progressCallback);
                // Reading Result blocks until the task completes, and a faulted task throws here,
                // so the catch below handles it.
                return new Response { ErrorDesc = "Success", Payload = doBadSectorsRecoveryTask.Result };
            }
            catch (Exception e)
            {
                return ResponseUtilities.ExceptionMessageFactory(e);
            }
        }
    }
}
