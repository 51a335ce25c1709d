/*
 * Sends a telemetry event with the installed UDC service version. A filter expression from cloud
 * settings is evaluated on the device, and its string result goes into the event.
 */
using System;
using GenericMessagingAddin.Shared;
using GenericMessagingAddin.Shared.Telemetry;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.LogUtil;

namespace GenericMessagingAddin.Utilities
{
    public class UDCServiceCheckHelper
    {
        public static void ReportUDCServiceVersionMetrics()
        {
            try
            {
                // Without a filter nothing is sent; any exception is only logged.
                var filter = GetUDCServiceFilter();
                if (string.IsNullOrEmpty(filter))
                {
                    LogUtil.Logger.Info("Can not get UDCService Filter");
                    return;
                }

                var version = DeviceFilterHelper.CalcFilter<string>(filter);
                ReportMetrics(version);
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Exception while ReportUDCServiceVersionMetrics. ErrMsg: " + ex.Message);
            }
        }

        private static void ReportMetrics(string version)
        {
            // A null or empty filter result becomes "Not installed".
            if(string.IsNullOrEmpty(version))
            {
                version = "Not installed";
            }

            var metricEvent = EventFactory.CreateUDCServiceCheckActionEvent(version);
            EventLogger.GetInstance().Log(metricEvent);
            LogUtil.Logger.Info($"Send metrics for checking UDC service version. version: {version}");
        }

        private static string GetUDCServiceFilter()
        {
            try
            {
                // CloudSettings is read only if it is already set up, because this method never
                // calls Setup; when it is null the filter is empty and nothing is sent.
                if (AddinEnvironment.CloudSettings != null)
                {
                    var filter = AddinEnvironment.CloudSettings["UDCServiceFilter"];
                    if (!string.IsNullOrWhiteSpace(filter))
                    {
                        return filter;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error("Get UDCServiceFilter In AddinManifest failed. exception: " + ex.Message);
            }

            return string.Empty;
        }
    }
}
