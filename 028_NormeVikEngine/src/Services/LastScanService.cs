/*
 * Reads the last scan date from add-in settings and returns it as JSON inside a
 * LastScanDateResponse. Errors from the settings read are logged, and the default response is
 * still serialized and returned.
 */
using System;
using NormeVik.Core.DataTypes;
using NormeVik.Core.Factories;
using NormeVik.Core.Services;
using NormeVik.Engine.Interfaces;
using Newtonsoft.Json;

namespace NormeVik.Engine.Services
{
    public class LastScanService : ILastScanService
    {
        private readonly IAddinSettingsManager _addinSettingsManager;

        public LastScanService(IAddinSettingsManager addinSettingsManager)
        {
            _addinSettingsManager = addinSettingsManager;
        }

        public string GetLastScanDate()
        {
            LoggerFactory.Info<LastScanService>("Start", nameof(GetLastScanDate));
            var lastScanDateResponse = new LastScanDateResponse();
            try
            {
                string lastScanDate = _addinSettingsManager.GetLastScanDate();
                // A null or empty date leaves LastScanStartTime at the response's default value.
                if(!string.IsNullOrEmpty(lastScanDate))
                {
                    lastScanDateResponse.LastScanStartTime = lastScanDate;
                }
            }
            catch (Exception ex)
            {
                LoggerFactory.Error<LastScanService>("Exception", ex, nameof(GetLastScanDate));
            }
            finally
            {
                LoggerFactory.Trace<LastScanService>("lastScanDateResponse:" + JsonConvert.SerializeObject(lastScanDateResponse), nameof(GetLastScanDate));
                LoggerFactory.Info<LastScanService>("End", nameof(GetLastScanDate));
            }

            return JsonConvert.SerializeObject(lastScanDateResponse);
        }
    }
}
