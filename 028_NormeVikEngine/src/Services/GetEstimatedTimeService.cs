/*
 * Deserializes a scan request from JSON and asks the LDE API manager for estimated times. It
 * returns an empty model rather than throwing when anything fails. The manager can be injected and
 * otherwise defaults to the shared instance.
 */
using NormeVik.Core.DataTypes;
using NormeVik.Core.Models;
using NormeVik.Core.Utils;
using NormeVik.LdeApi.LdeApiManager;
using NormeVik.LdeApi.Manager.Interfaces;
using Evritra.VantageService.Utilities.LogUtil;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace NormeVik.Engine.Services
{
    public class GetEstimatedTimeService
    {
        private readonly ILdeApiManager _ldeApiManager;

        public GetEstimatedTimeService(ILdeApiManager ldeApiManager = null)
        {
            _ldeApiManager = ldeApiManager ?? LdeApiManager.GetInstance();
        }

        public async Task<EstimatedTimeModel> GetEstimatedTimes(string request)
        {
            EstimatedTimeModel estimatedTimeModel = new EstimatedTimeModel();
            try
            {
                Logger.Log(Logger.Level.Debug, $"[start] {nameof(GetEstimatedTimes)}");
                // Line breaks are trimmed before deserializing. A null request or malformed JSON
                // throws here and ends in the catch.
                var doScanRequest = JsonConvert.DeserializeObject<DoScanRequest>(request.TrimLineBreak());
                estimatedTimeModel = await _ldeApiManager.GetEstimatedTimes(doScanRequest);
            }
            catch (Exception ex) 
            {
                // Only the exception message is logged. The finally block still writes the end
                // entry after this early return.
                Logger.Error(ex.Message);
                return new EstimatedTimeModel();
            }
            finally
            {
                Logger.Log(Logger.Level.Debug, $"[end] {nameof(GetEstimatedTimes)}");
            }
            return estimatedTimeModel;
        }
    }
}
