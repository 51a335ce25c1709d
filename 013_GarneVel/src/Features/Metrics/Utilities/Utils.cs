using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Features.Metrics.Models;
using GarneVel;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.SerializeUtil;
using GarneVel.Features.Metrics.Helper;

namespace GarneVel.Features.Metrics.Utilities
{
    public sealed class Utils
    {
        public static string LastLaunchUrl { get; set; }

        /// <summary>
        /// ISO-like local time with an offset, e.g. 2024-03-05T14:07:09+08:00, formatted with the
        /// invariant culture.
        /// </summary>
        public static string FormatLudpDateTime(DateTimeOffset date)
        {
            try
            {
                return date.ToString("yyyy-MM-ddTHH:mm:sszzz",System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception exc)
            {
                LogUtil.Logger.Info("failed to format datetime info:" + exc.Message);
                return DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz",System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Sends one event to the local telemetry service over RPC, bypassing the cache, consent
        /// checks and retries. It returns null, not a task, for invalid input, so callers awaiting
        /// it must check for that.
        /// </summary>
        internal static Task SendToGTADirectAsync(MetricEvent metricEvent)
        {
            if (string.IsNullOrEmpty(metricEvent.CommandName)|| metricEvent.EventData==null)
            {
                LogUtil.Logger.Error("SendToTelemetryAddin error: invalid data "+ metricEvent.ToJson());
                return null;
            }

            var request = new
            {
                addinType = "Vantage.Telemetry",
                commandName = metricEvent.CommandName,
                eventData = SerializeUtil.ToJson(new
                {
                    appID = string.IsNullOrEmpty(metricEvent.AppID)? MetricPacker.GetAppId("Wk44") : metricEvent.AppID, //Used by UX team to filter events of WebApp
                    id = "vantage3",
                    ver = MetricPacker.GetVersionString(),
                    location = string.Empty,
                    action = metricEvent.EventName,
                    duration = metricEvent.EventData==null? null:SerializeUtil.ToJson<object>(metricEvent.EventData),
                    userTime = Utils.FormatLudpDateTime(DateTimeOffset.Now)
                })
            };

            return Task.Run(
                        ()=> {
                            //Why use rpc client instead httpclient directly
                            //1. vantage has integrated LUDP pubic address/httpclient, which cannot invoke directly due to privacy option
                            //2. the serialized data now depend on metrics rpcserver, we don't maintian a  packeing code
                            RpcClient rpcClient = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");
                            // RPC failures are only logged, and the task still completes normally.
                            try{
                                //metricevent doesn't have user's accountId, the GTA will fill this information before sending for overall events
                                rpcClient.MakeRequest(SerializeUtil.ToJson(request));
                            }
                            catch (Exception exc)
                            {
                                LogUtil.Logger.Warn("metric warning: "+ exc.Message);
                            }
                        }
            );
        }

    }
}
