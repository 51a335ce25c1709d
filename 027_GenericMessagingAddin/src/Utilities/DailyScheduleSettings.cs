/*
 * Holds two daily-schedule settings in a process-wide singleton that is filled once, when the
 * class is first used. The constructor sets defaults, then Initialize replaces each value only
 * when its cloud setting is present and parses. Values are read only in the constructor, so later
 * changes to cloud settings are not seen.
 */
using System;
using Evritra.VantageService.Utilities.Addin;
using Evritra.VantageService.Utilities.LogUtil;


namespace GenericMessagingAddin.Utilities
{
    public class DailyScheduleSettings
    {
        public static DailyScheduleSettings Instance { get; } = new DailyScheduleSettings();
        public bool IsSendDailyNoRequestedMessageStatisticsMetrics { get; private set; }

        public int MetricsBatchSize { get; private set; }

        private DailyScheduleSettings()
        {
            // Defaults are set before Initialize, so they remain when setup fails, a key is
            // missing, a value does not parse or an exception is thrown.
            IsSendDailyNoRequestedMessageStatisticsMetrics = false;
            MetricsBatchSize = 20;
            Initialize();
        }

        private void Initialize()
        {
            try
            {
                if (AddinEnvironment.CloudSettings == null)
                {
                    AddinEnvironment.Setup("GenericMessagingAddin");
                }

                if (AddinEnvironment.CloudSettings == null)
                {
                    return;
                }

                var cfgValue = AddinEnvironment.CloudSettings["DailySchedule.SendDailyNoRequestedMessageStatisticsMetrics"];
                // bool.TryParse ignores case, so "True" and "false" both parse, while a value such
                // as "yes" leaves the default false.
                if (!string.IsNullOrWhiteSpace(cfgValue) && bool.TryParse(cfgValue, out var status))
                {
                    IsSendDailyNoRequestedMessageStatisticsMetrics = status;
                }

                cfgValue = AddinEnvironment.CloudSettings["MetricsBatchSize"];
                // Any integer is taken as is, including zero or a negative number; "abc" keeps the
                // default 20.
                if (!string.IsNullOrWhiteSpace(cfgValue) && int.TryParse(cfgValue, out var batchVal))
                {
                    MetricsBatchSize = batchVal;
                }
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Warn("DailyScheduleSettings: GetSetting In AddinManifest for key failed for exception: " + ex.Message);
            }
        }
    }
}
