/*
 * Returns earlier scan results from the shared BaseContract. Version 1 uses a default
 * ScanLogConfig and version 2 sets ShouldGetBatteryCapacityInfo, and both go through one private
 * method that wraps the result or maps an exception to an error response.
 */
using System;
using Evritra.VantageService.Utilities.Contract;
using NormeVik.Engine.Modules;
using NormeVik.Engine.Services;
using NormeVik.Utils;

namespace NormeVik.ContractHandlers.Legacy.GetPreviousScansResults
{
    public static class GetPreviousResultsCommand
    {
        /// <summary>
        /// The payload and progress callback are not used by either version.
        /// </summary>
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            return GetPreviousResult(new ScanLogConfig());
        }

        public static Response HandleV2(string payload, Action<Response> progressCallback = null)
        {
            return GetPreviousResult(new ScanLogConfig { ShouldGetBatteryCapacityInfo = true });
        }

        private static Response GetPreviousResult(ScanLogConfig scanLogConfig)
        {
            try
            {
                var result = BaseContract.Instance.GetPreviousResults(scanLogConfig);
                return new Response { ErrorDesc = "Success", Payload = result };
            }
            catch (Exception e)
            {
                return ResponseUtilities.ExceptionMessageFactory(e);
            }
        }
    }
}
