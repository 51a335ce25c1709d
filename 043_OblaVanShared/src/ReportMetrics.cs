/*
 * Sends telemetry events through a quality-stats client created once per instance. If creating
 * that client fails, the error is logged and the field stays null; each later call checks for null
 * and then does nothing or returns false. CallLogEventWaited normalises event data and waits for a
 * send status, while ResetData resends events left in the client's cache.
 */
using Evritra.QualityStats;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.LogUtil;
using System;
using System.Collections.Generic;
using System.IO;

namespace OblaVan.Shared
{
    public class ReportMetrics
    {
        private EvritraQualityStats _mEvritraQualityStats;
        private readonly string _mstrAppName = "preloadaddin";
        private readonly string _mstrAppID = "YOUR_APP_ID";

        public ReportMetrics(string oobeVersion, bool bDebug = false)
        {
            try
            {
                // The client is given the fixed application name, the caller's version and the
                // working folder from GetFullPath.
                _mEvritraQualityStats = new EvritraQualityStats(_mstrAppName, oobeVersion, GetFullPath(), _mstrAppID, null, bDebug);
            }
            catch (Exception ex)
            {
                Logger.Error($"the Mectrics failed initialize, exception={ex.Message}");
            }
        }

        public void ResetData()
        {
            try
            {
                if (_mEvritraQualityStats != null)
                {
                    // Flushes only when the cache holds data, so an empty cache logs nothing.
                    if (_mEvritraQualityStats.DoesCacheContainData())
                    {
                        if (_mEvritraQualityStats.FlushCache())
                        {
                            Logger.Info("Success to resent the metric event .");
                        }
                        else
                        {
                            Logger.Info("Failed to re-sent the metric event .");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"ResetData(), exception={ex.Message}");
            }
        }

        public bool CallLogEventWaited(string eventName, Dictionary<string, string> eventData)
        {
            try
            {
                if (_mEvritraQualityStats == null)
                {
                    return false;
                }
                // A new dictionary is built so the caller's is left unchanged. Null or empty
                // values become the literal "empty", e.g. {"os": ""} is sent as {"os": "empty"},
                // and each pair is logged.
                Dictionary<string, string> e = new Dictionary<string, string>();
                //assemble needed the data
                foreach (var kvp in eventData)
                {
                    if (string.IsNullOrEmpty(kvp.Value))
                    {
                        e.Add(kvp.Key, "empty");
                        Logger.Info($"Key:{kvp.Key} value:empty");
                    }
                    else
                    {
                        e.Add(kvp.Key, kvp.Value);
                        Logger.Info($"Key:{kvp.Key} value:{kvp.Value}");
                    }

                }

                // Sent with high priority. Any status other than STATUS_OK, or any exception such
                // as a null eventData, ends in false.
                LogEventStatus status = _mEvritraQualityStats.LogEventWaited(eventName, e, null, null, EventPriority.EventHigh);

                if (status == LogEventStatus.STATUS_OK)
                {
                    Logger.Info($"Success to report this metric event {eventName}");
                    return true;
                }
                else
                {
                    Logger.Info($"Failed to report metrics, status code {status.ToString()}");
                }
            }
            catch (Exception ex)
            {
                Logger.Info($"CallLogEventWaited(), exception={ex.Message}");
            }
            return false;
        }

        private string GetFullPath()
        {
            // The client's working folder is the "OblaVan" subfolder of the add-in configuration
            // root.
            return Path.Combine(VantageConfigUtil.AddinConfigRoot, "OblaVan");
        }
    }
}
