using System;
using System.Linq;
using GenericMessagingAddin.Model;
using GarneVel;
using Evritra.VantageService.Utilities;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.LogUtil;
using Evritra.VantageService.Utilities.SerializeUtil;
using Newtonsoft.Json;

namespace GenericMessagingAddin.Services.NotificationCenter
{
    /// <summary>
    /// Process-wide singleton. Cloud settings are read once at construction, so later changes to
    /// them are not seen until the process restarts.
    /// </summary>
    public class NotificationCenterSettings
    {
        public static NotificationCenterSettings Instance { get; } = new NotificationCenterSettings();

        private const string EnableNotificationCenter = "EnableNotificationCenter";

        /// <summary>
        /// Defines the filter configured in cloud settings under key name "NotificationCenterFilter".
        /// </summary>
        private NotificationCenterFilter _filter;
        private readonly RpcClient _rpcClient = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D");

        private class NotificationCenterFilter : Serialization<NotificationCenterFilter>
        {
            [JsonProperty("MessageIdsNotAllowed")]
            public string[] MessageIdsNotAllowed { get; private set; }

            [JsonProperty("InitivativeAllowed")]
            public string[] InitivativeAllowed { get; private set; }

            [JsonProperty("Applicability")]
            public string Applicability { get; private set; }
        }

        private class ApplicabilityCalcResponse: Serialization <ApplicabilityCalcResponse> 
        {
            public bool Result { get; set; }
        }

        /// <summary>
        /// The defaults are set before Initialize so that valid cloud values replace them. A
        /// missing or unparsable value keeps its default.
        /// </summary>
        private NotificationCenterSettings ()
        {
            IsSendDailyStatisticsMetricsEnabled = false;
            DailyStatisticsMetricsBatchSize = 20;
            Initialize();
        }

        /// <summary>
        /// Gets flag to indicate whether send daily statistics metrics enabled.
        /// </summary>
        /// <remarks>
        /// Notification center sends instrumentation through web app, it gives more flexibility. However we have a request to report Metrics.UsageStatistics.Summary 
        /// for the notification center, which supposes to be sent by WSH. This switch is put in cloud settings, NotificationCenter.SendDailyStatisticsMetrics to enable
        /// it in case need.
        /// </remarks>
        public bool IsSendDailyStatisticsMetricsEnabled
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the batch size of sending daily statistics metrics.
        /// </summary>
        /// <remarks>
        /// Default value is 20. Daily statistic instrumentations could be big in size. So configure in vantage_cloudsettings to specify the batch size.
        /// </remarks>
        public int DailyStatisticsMetricsBatchSize
        {
            get;
            private set;
        }

        /// <summary>
        /// The flag is stored machine-wide. A missing or blank value reads as false.
        /// </summary>
        public bool GotFirstGetNotificationRequest
        {
            get
            {
                var val = AddinSetting.LocalMachine.Read(EnableNotificationCenter);
                return !string.IsNullOrWhiteSpace(val) && bool.Parse(val);
            }
        }

        public void ClearFirstGetNotificationRequest()
        {
            AddinSetting.LocalMachine.Delete(EnableNotificationCenter);
        }

        /// <summary>
        /// Writes only when the flag is not already set, so repeated calls do not rewrite the
        /// setting.
        /// </summary>
        public void SetFirstGetNotificationRequest()
        {
            if (!GotFirstGetNotificationRequest)
            {
                // We record this flag since this addin is loaded by GarneVel.exe.
                // In the future, if we want to support multiple process to dynamically load
                // this addin, we need to change according to user name.
                AddinSetting.LocalMachine.Write(EnableNotificationCenter, "true");
            }
        }

        /// <summary>
        /// The checks run in a fixed order and the first failure returns false. The applicability
        /// check comes first: if no filter was loaded, it returns false there, so the later _filter
        /// reads only run once a filter exists.
        /// </summary>
        public bool IsAllowAddNotification(WebAppNotification webAppNotification)
        {
            if (webAppNotification == null)
            {
                LogUtil.Logger.Info("NotificationCenterFilter: Not allowed to add notification, web app notification null.");
                return false;
            }

            if (!IsNotificationCenterApplicable())
            {
                LogUtil.Logger.Info("NotificationCenterFilter: Not allowed to add notification. The system is not applicable for notification center.");
                return false;
            }

            // Whenever the notification message requires instrumentation, the web app must call get-notifications
            // before sending instrumentation requests. If that didn't happen yet, the request is ignored.
            if (!GotFirstGetNotificationRequest)
            {
                LogUtil.Logger.Info("NotificationCenterFilter: Not allowed to add notification, Vantage didn't call get-notifications yet.");
                return false;
            }

            // A filter without MessageIdsNotAllowed blocks every message. Each entry is parsed as
            // a Guid and compared with the notification's MessageId.
            if (_filter.MessageIdsNotAllowed == null
                || _filter.MessageIdsNotAllowed.Any(x =>new Guid(x) == webAppNotification.MessageId))
            {
                LogUtil.Logger.Info("NotificationCenterFilter: Not allowed to add notification, message id is invalid or not allowed");
                return false;
            }

            // Don't filter out initiative for InappPromoTile and InappMessageTile, since WA will set initiative default as marketing.
            if (!"InappPromoTile".Equals(webAppNotification.Category, StringComparison.InvariantCultureIgnoreCase)
                && !"InappMessageTile".Equals(webAppNotification.Category, StringComparison.InvariantCultureIgnoreCase))
            {
                // A missing InitivativeAllowed list blocks every category except the two tile
                // categories. Initiative matching is exact and case-sensitive.
                if (_filter.InitivativeAllowed == null
                   || _filter.InitivativeAllowed.All(x => x != webAppNotification.Initiative))
                {
                    LogUtil.Logger.Info("NotificationCenterFilter: Not allowed to add notification, initiative is invalid or not allowed");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true only when the DeviceFilter "calc" call succeeds and reports Result true. A
        /// non-zero error code or any exception, including a missing filter, counts as not
        /// applicable.
        /// </summary>
        public bool IsNotificationCenterApplicable()
        {
            try
            {
                var request = new Request
                {
                    Contract = "Utilities.DeviceFilter",
                    Command = "calc",
                    Payload = _filter.Applicability
                }.ToJson();
                var rpcResponse = Response.FromJson(_rpcClient.MakeRequest(request, null, null)); // reason: synchronous call for sure. 
                if (rpcResponse.ErrorCode != 0)
                {
                    return false;
                }

                var calcResponse = ApplicabilityCalcResponse.FromJson(rpcResponse.Payload);
                return calcResponse.Result;
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($@"Exception while IsNotificationCenterApplicable.ErrMsg: {ex.Message}");
            }

            return false;
        }

        /// <summary>
        /// Every failure is logged and swallowed, so construction never throws. If the
        /// "NotificationCenterFilter" setting is blank, _filter stays null.
        /// </summary>
        private void Initialize()
        {
            try
            {
                // Sets up the add-in environment only if no cloud settings are loaded yet, then
                // checks again because setup may still leave them null.
                if (AddinEnvironment.CloudSettings == null)
                {
                    AddinEnvironment.Setup("GenericMessagingAddin");
                }

                if (AddinEnvironment.CloudSettings != null)
                {
                    var val = AddinEnvironment.CloudSettings["NotificationCenterFilter"];
                    if (!string.IsNullOrWhiteSpace(val))
                    {
                        _filter = NotificationCenterFilter.FromJson(val);
                        LogUtil.Logger.Info($"NotificationCenterFilter: filter created: {_filter.ToIntentedJson()}");
                    }

                    var sendStatisticsEnabled = AddinEnvironment.CloudSettings["NotificationCenter.SendDailyStatisticsMetrics"];
                    if (!string.IsNullOrWhiteSpace(sendStatisticsEnabled) && bool.TryParse(sendStatisticsEnabled, out var sEnabled))
                    {
                        IsSendDailyStatisticsMetricsEnabled = sEnabled;
                    }

                    // The batch size comes from the shared "MetricsBatchSize" key. Any integer
                    // that parses replaces the default of 20.
                    var batchCount = AddinEnvironment.CloudSettings["MetricsBatchSize"];
                    if (!string.IsNullOrWhiteSpace(batchCount) && int.TryParse(batchCount, out var cnt))
                    {
                        DailyStatisticsMetricsBatchSize = cnt;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn($@"NotificationCenterFilter: GetSettingInAddinManifest for key NotificationCenter failed for exception: {
                        ex.Message
                    }");
            }
        }
    }
}
