/*
 * Runs a scan through the shared BaseContract with two entry points that differ only in the
 * CLIConfig they pass. The default entry point uses a fresh config, and the commercial one sets
 * ShouldStoreScanResultsInWMI before both go through the same private method.
 */
using System;
using Evritra.VantageService.Utilities.Contract;
using NormeVik.Engine.Modules;
using NormeVik.Engine.Services;
using NormeVik.Utils;

namespace NormeVik.ContractHandlers.Legacy.DoScan
{
    public static class DoScanCommand
    {
        public static Response Handle(string payload, Action<Response> progressCallback = null)
        {
            return DoScan(payload, progressCallback, new CLIConfig());
        }

        public static Response HandleCommercial(string payload, Action<Response> progressCallback = null)
        {
            var cliConfig = new CLIConfig  { ShouldStoreScanResultsInWMI = true };
            return DoScan(payload, progressCallback, cliConfig);
        }

        /// <summary>
        /// The payload and progress callback are handed to the contract unchanged, and Result
        /// blocks until the scan task completes, so the response is returned only after the scan
        /// ends or fails.
        /// </summary>
        private static Response DoScan(string payload, Action<Response> progressCallback, CLIConfig cliConfig)
        {
            try
            {
                var result = BaseContract.Instance.DoScan(payload, progressCallback, cliConfig);
                return new Response { Payload = result.Result };
            }
            catch (Exception e)
            {
                return ResponseUtilities.ExceptionMessageFactory(e);
            }
        }
    }
}
