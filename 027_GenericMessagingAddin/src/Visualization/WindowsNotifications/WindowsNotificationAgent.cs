/*
 * Shows a Message as a Windows toast built from its XML TemplateData and reports the outcome as a
 * DisplayResult. DisplayMessageAsync checks the template, AppUserModelId and PackageFamilyName,
 * then settles the toast lifetime and calls ShowModernToastAsync. That method tags the template
 * with the session id, shows the toast and maps how it ended. Timed-out toasts, and errors while
 * system notifications are disabled, are handed to NotificationCenterAgent.
 * SendMessageDisplayMetrics runs in a finally, so every result, early Invalid returns included,
 * passes through it to decide which telemetry events to log.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using GenericMessagingAddin.Model;
using GenericMessagingAddin.Services.Notify;
using GenericMessagingAddin.Services.NotificationCenter;
using Evritra.Modern.Notifications.Toast;
using Evritra.Modern.Notifications.Toast.Templates;
using Evritra.VantageService.Utilities;
using GenericMessagingAddin.Shared.Telemetry;
using static GenericMessagingAddin.Shared.Telemetry.EventFactory.Constants;
using GenericMessagingAddin.Utilities;
using System.Text.RegularExpressions;

namespace GenericMessagingAddin.Visualization.WindowsNotifications
{
    internal class WindowsNotificationAgent : INotificationDisplayAgent
    {
        /// <summary>
        /// Fallback toast lifetime, used when Timespan is missing, unparsable or outside the
        /// 10-second to 31-day range set below.
        /// </summary>
        private const int DisplayTimeExpiredInDays = 1;
        private const int MinDisplayTimeInSeconds = 10;
        private const int MaxDisplayTimeInDays = 31;

        private static readonly Lazy<WindowsNotificationAgent> Instance = new Lazy<WindowsNotificationAgent>(() => new WindowsNotificationAgent());

        private WindowsNotificationAgent()
        {
        }

        public static WindowsNotificationAgent GetInstance()
        {
            return Instance.Value;
        }

        public async Task<DisplayResult> DisplayMessageAsync(Message message, CancellationToken cancelToken)
        {
            DisplayResult returnResult = DisplayResult.Unknown;
            try
            {
                if (string.IsNullOrWhiteSpace(message.TemplateData))
                {
                    LogUtil.Logger.Error($"Message {message.Id} has invalid template data");
                    return DisplayResult.Invalid;
                }

                if (string.IsNullOrWhiteSpace(message.AppUserModelId) || string.IsNullOrWhiteSpace(message.PackageFamilyName))
                {
                    LogUtil.Logger.Error($"Message {message.Id} has invalid parameters");
                    return DisplayResult.Invalid;
                }

                var expiredTimeSpan = new TimeSpan(DisplayTimeExpiredInDays, 0, 0, 0);
                // The format is days:hours:minutes:seconds, so "2:3:04:05" is 2 days, 3 h, 4 min,
                // 5 s. "0:0:00:05" (5 s) and "32:0:00:00" both fall back to one day. Exactly
                // "31:0:00:00" is kept, since the upper test is strictly greater. A null Timespan
                // also fails to parse and gets the default.
                if (!TimeSpan.TryParseExact(message.Timespan, @"d\:h\:mm\:ss", System.Globalization.CultureInfo.InvariantCulture, out TimeSpan timeSpan))
                {
                    LogUtil.Logger.Warn($"Message {message.Id} has invalid timespan data ({message.Timespan}). Will use default");
                    timeSpan = expiredTimeSpan;
                }
                else if (timeSpan.TotalSeconds < MinDisplayTimeInSeconds ||
                         timeSpan.TotalDays > MaxDisplayTimeInDays)
                {
                    LogUtil.Logger.Warn($"Message {message.Id} has invalid timespan data ({message.Timespan}). Will use default");
                    timeSpan = expiredTimeSpan;
                }

                ModernDisplayResult result = await ShowModernToastAsync(message, timeSpan, cancelToken);
                returnResult = result.Result;
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"WinNotifyAgent: Exception displaying notification {message.Id}. ErrMsg:{ex.Message}");
                returnResult = DisplayResult.Error;
            }
            finally
            {
                // Awaited in finally, so metrics are sent after Invalid, Canceled and Error
                // outcomes too. An exception thrown here is not caught by this method.
                await SendMessageDisplayMetrics(message, returnResult);
            }

            return returnResult;
        }

        /// <summary>
        /// Displayed, clicked and dismissed outcomes log a Pull action event plus an awaited
        /// new-notification event stamped with the current UTC ticks. Error logs a Dismiss event
        /// whose source is the system notification setting. Invalid, Canceled and Unknown log
        /// nothing.
        /// </summary>
        private async Task SendMessageDisplayMetrics(Message message, DisplayResult result)
        {
            MessagingEvent genericEvent = null;

            switch (result)
            {
                case DisplayResult.DisplayedAndClicked:
                case DisplayResult.Displayed:
                case DisplayResult.DisplayedAndDismissed:
                    {
                        genericEvent = EventFactory.CreateMessageActionEvent(
                            message.Association,
                            message.Id.ToString(),
                            message.Title,
                            message.SourceType.ToString(),
                            message.SessionId,
                            ActionType.Pull
                        );
                        var toastEvent = EventFactory.CreateAddNewNotificationEvent(
                                 message.Association,
                                 message.Id.ToString(),
                                 message.Initiative,
                                 DateTime.UtcNow.Ticks.ToString(),
                                 message.Title);
                        await EventLogger.GetInstance().Log(toastEvent);
                    }
                    break;

                case DisplayResult.Error:
                    {
                        // Source is the setting's name, except that an enabled setting is reported
                        // as "Unknow". Only the two disabled settings also place the message in
                        // the notification center under that source.
                        var settingsState = NotificationSettingsHelper.GetSystemNotificationSettings(message.AppUserModelId);
                        string source = settingsState.ToString();
                        switch (settingsState)
                        {  
                            case Windows.UI.Notifications.NotificationSetting.Enabled:
                                source = "Unknow";
                                break;
                            default:
                                break;
                        }

                        if (settingsState == Windows.UI.Notifications.NotificationSetting.DisabledForUser ||
                            settingsState == Windows.UI.Notifications.NotificationSetting.DisabledForApplication)
                        {
                            NotificationCenterAgent.GetInstance().AddNotification(message, source);
                        }

                        genericEvent = EventFactory.CreateMessageActionEvent(
                            message.Association,
                            message.Id.ToString(),
                            message.Title,
                            message.SourceType.ToString(),
                            message.SessionId,
                            ActionType.Dismiss,
                            source
                        );
                    }
                    break;

                default:
                    break;
            }

            if (genericEvent != null)
            {
                // This call is not awaited, so the method can complete before the action event has
                // been logged.
                EventLogger.GetInstance().Log(genericEvent);
            }
        }

        /// <summary>
        /// Inserts the session id before every "notificationId=" in the XML, matched in any case.
        /// For example, session "s1" turns "notificationId=5" into
        /// "telemetry_sessionId=s1&amp;amp;notificationId=5". The ampersand is written as
        /// "&amp;amp;" because the text sits inside XML, and a matched "NotificationId=" is
        /// rewritten in lowercase. The replacement string is a regex pattern, so a "$" in the
        /// session id is read as a substitution token.
        /// </summary>
        private string AddSessionIdIntoTemplateData(string sessionId, string template)
        {
            if (string.IsNullOrEmpty(template) || string.IsNullOrEmpty(sessionId))
                return template;

            var oldStr = "notificationId=";
            var newStr = "telemetry_sessionId=" + sessionId + "&amp;notificationId=";
            return Regex.Replace(template, oldStr, newStr, RegexOptions.IgnoreCase);
        }

        private async Task<ModernDisplayResult> ShowModernToastAsync(Message message, TimeSpan timeSpan, CancellationToken cancelToken)
        {
            if (cancelToken.IsCancellationRequested)
            {
                return new ModernDisplayResult { Result = DisplayResult.Canceled };
            }

            // This overwrites message.TemplateData, so the same Message, including one later
            // handed to NotificationCenterAgent on timeout, carries the tagged XML.
            message.TemplateData = AddSessionIdIntoTemplateData(message.SessionId, message.TemplateData);

            var templateXml = new System.Xml.XmlDocument();
            // Malformed XML throws here, and DisplayMessageAsync turns that into Error.
            templateXml.LoadXml(message.TemplateData);
            var template = new CustomToastXmlTemplate(templateXml);

            // The toast expires at the current local time plus the validated lifetime.
            ModernToast.ToastConfiguration config = new ModernToast.ToastConfiguration(message.AppUserModelId, DateTimeOffset.Now.Add(timeSpan));

            var modernResult = await new ModernToast(template, config).ShowAsync(cancelToken);

            if (modernResult == null)
            {
                return new ModernDisplayResult { Result = DisplayResult.Error };
            }

            switch (modernResult.CompletionReason)
            {
                case ModernToast.ToastResult.ToastCompleteReason.UserActivated:
                    return new ModernDisplayResult { Result = DisplayResult.DisplayedAndClicked, Args = modernResult.ResultArguments };

                case ModernToast.ToastResult.ToastCompleteReason.UserDismissed:
                    return new ModernDisplayResult { Result = DisplayResult.DisplayedAndDismissed };

                // A toast that timed out still counts as Displayed, and it is copied into the
                // notification center with "TimedOut" as its source.
                case ModernToast.ToastResult.ToastCompleteReason.TimedOut:
                    NotificationCenterAgent.GetInstance().AddNotification(message, modernResult.CompletionReason.ToString());
                    return new ModernDisplayResult { Result = DisplayResult.Displayed };

                // Any other completion reason is treated as a failure.
                default:
                    return new ModernDisplayResult { Result = DisplayResult.Error };
            }
        }

        /// <summary>
        /// Pairs the mapped result with the toast's activation arguments, which are set only when
        /// the user activated the toast.
        /// </summary>
        private struct ModernDisplayResult
        {
            public DisplayResult Result { get; set; }
            public string Args { get; set; }
        }
    }
}
