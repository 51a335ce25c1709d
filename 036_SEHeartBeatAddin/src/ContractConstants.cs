/*
 * Holds, as compile-time constants, the contract name and the single command name under which SE
 * heartbeat metrics are requested.
 */
using System.ComponentModel.Composition;

using GarneVel.AddinInterface;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.LogUtil;

using SEHeartBeatAddin.ContractHandlers;

namespace SEHeartBeatAddin
{
    public class ContractConstants
    {
        public const string ContractName = "SystemManagement.SEMetrics";
        public const string GetSEHeartBeatMetrics = "Get-SEHeartBeatMetrics";

    }

}
