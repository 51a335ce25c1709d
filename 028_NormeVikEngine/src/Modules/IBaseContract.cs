using Evritra.VantageService.Utilities.Contract;
using NormeVik.Core.DataTypes;
using NormeVik.Engine.Services;
using System;
using System.Threading.Tasks;

namespace NormeVik.Engine.Modules
{
    /// <summary>
    /// The base implementation of a contract.
    /// </summary>
    public interface IBaseContract
    {
        /// <summary>
        /// The name that identifies this contract.
        /// </summary>
        string ContractName { get; }
        /// <summary>
        /// Clears the stored final response so that a later call does not return an earlier result.
        /// </summary>
        void ClearFinalResponse();
        /// <summary>
        /// Makes a new cancellation source for the next run.
        /// </summary>
        void CreateCurrentCancellationTokenSource();

        /// <summary>
        /// This methods gets the status.
        /// </summary>
        Task<string> GetStatus(string request);

        /// <summary>
        /// This methods gets the pre scan info for the specified request.
        /// </summary>
        Task<string> GetPreScanInformation(string request);

        /// <summary>
        /// This methods performs a scan.
        /// </summary>
        /// <param name="request">Json request</param>
        Task<string> DoScan(string request, Action<Response> intermediateResponseFunction, CLIConfig cliConfig);

        /// <summary>
        /// Returns the version of this contract as a string.
        /// </summary>
        string GetContractVersion();
        /// <summary>
        /// The flag says whether the results gathered so far are kept when the scan is cancelled.
        /// </summary>
        string CancelScan(bool saveScanResult);

        /// <summary>
        /// This methods gets the pre scan info for recover bad sectors.
        /// </summary>
        Tuple<int, string> GetDevicesRecoverBadSectors();

        /// <summary>
        /// This methods performs a recover bad sectors.
        /// </summary>
        /// <param name="request">Json request</param>
        Task<string> DoRecoverBadSectors(string request, Action<Response> intermediateResponseFunction);

        /// <summary>
        /// Takes a typed request and reports progress through typed partial responses, unlike
        /// DoRecoverBadSectors, which passes JSON strings and a general Response callback.
        /// </summary>
        Task<DoRecoverBadSectorsResponse> StartRecoverBadSector(RecoverBadSectorsRequest recoverBadSectorsRequest, Action<DoRecoverBadSectorsResponse> partialResponseFunction);

        /// <summary>
        /// This methods gets the previous results.
        /// </summary>
        string GetPreviousResults(ScanLogConfig scanLogConfig);

        /// <summary>
        /// This function gets the scan log.
        /// </summary>
        Task<string> GetScanLog(ScanLogConfig scanLogConfig);

        /// <summary>
        /// This methods builds the previous results.
        /// </summary>
        PreviousResults BuildPreviousResults(ScanLogConfig scanLogConfig);
    }
}
