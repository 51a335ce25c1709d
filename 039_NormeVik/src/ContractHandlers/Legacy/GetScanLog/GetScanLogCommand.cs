/*
 * Retrieves the scan log from the shared BaseContract in three variants that only build different
 * ScanLogConfig flags. V1 sets none, V2 turns on recover-bad-sectors info, and V3 adds battery
 * capacity info on top of that.
 */
using System;
using Evritra.VantageService.Utilities.Contract;
using NormeVik.Engine.Modules;
using NormeVik.Engine.Services;
using NormeVik.Utils;

namespace NormeVik.ContractHandlers.Legacy.GetScanLog
{
    public static class GetScanLogCommand
    {
        /// <summary>
        /// The payload and progress callback are ignored in every variant.
        /// </summary>
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            return GetScanLog(new ScanLogConfig());
        }

        public static Response HandleV2(string payload, Action<Response> progressCallback = null)
        {
            return GetScanLog(new ScanLogConfig { ShouldShowRecoverBadSectorsInfo = true });
        }

        public static Response HandleV3(string payload, Action<Response> progressCallback = null)
        {
            return GetScanLog(new ScanLogConfig { ShouldShowRecoverBadSectorsInfo = true, ShouldGetBatteryCapacityInfo = true });
        }

        private static Response GetScanLog(ScanLogConfig scanLogConfig)
        {
            try
            {
                // GetScanLog returns a task, and Result blocks until it completes; a failure
                // surfaces as an exception caught below.
                var result = BaseContract.Instance.GetScanLog(scanLogConfig);
                return new Response { Payload = result.Result, ErrorDesc = "Success" };
            }
            catch (Exception e)
            {
                return ResponseUtilities.ExceptionMessageFactory(e);
            }
        }
    }
}
