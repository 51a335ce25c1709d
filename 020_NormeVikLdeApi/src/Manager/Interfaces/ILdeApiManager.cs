/*
 * Declares the manager's asynchronous operations: listing items to scan or devices for bad-sector
 * recovery, running a scan or a recovery with a callback receiving response objects, cancelling a
 * scan, reading previous results, scan logs, the last log start time and status, estimating times
 * for a scan request, and updating widget settings from a theme.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Models;

namespace NormeVik.LdeApi.Manager.Interfaces
{
    public interface ILdeApiManager
    {
        Task<ItemsToScanResponse> LdeApiGetItemsToScan(List<string> filteredModules);

        Task<ItemsToScanResponse> LdeApiGetDevicesRecoverBadSectors();

        Task<DoScanResponse> LdeApiDoScan(DoScanRequest doScanRequest, Action<DoScanResponse> addinCallback);

        Task<DateTime?> GetLastLogStartTime();

        void LdeApiCancelScan();

        Task<DoRecoverBadSectorsResponse> LdeApiDoRecoverBadSectors(RecoverBadSectorsRequest recoverBadSectorsRequest, Action<DoRecoverBadSectorsResponse> recoverBadSectorsResponse);

        Task<PreviousResults> LdeApiGetPreviousResults(string lastScanDate);

        Task<ScanLog> LdeApiGetScanLog(string lastScanDate);

        Task<bool> LdeApiGetStatus();

        Task<EstimatedTimeModel> GetEstimatedTimes(DoScanRequest doScanRequest);

        Task UpdateWidgetSettings(string theme);
    }
}
