namespace GenericMessagingAddin.Services.NotificationCenter
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using GenericMessagingAddin.Model;
    using GenericMessagingAddin.PayloadTypes.NotificationCenterContract;
    using GenericMessagingAddin.Services.Badge;
    using GenericMessagingAddin.Services.Repositories.NotificationCenter;
    using GenericMessagingAddin.Services.Repositories.Resources;
    using GenericMessagingAddin.Services.Transform;
    using GenericMessagingAddin.Shared;
    using GenericMessagingAddin.Shared.Telemetry;

    /// <summary>
    /// The notification center: entries stored in the WebAppNotification table, listed, read and deleted for the
    /// web app, added from messages that could not be shown as toasts and from in-app tiles, and tidied daily.
    /// Every add passes NotificationCenterSettings' filter.
    /// </summary>
    public class NotificationCenterAgent
    {
        private const string InappPromoTile = "InappPromoTile";
        private const string InappMessageTile = "InappMessageTile";

        private static readonly Lazy<NotificationCenterAgent> Instance = new Lazy<NotificationCenterAgent>(() => new NotificationCenterAgent());

        private readonly WebAppNotificationRepository _repository = new WebAppNotificationRepository();

        private NotificationCenterAgent()
        {
        }

        /// <summary>The contract version ("1" or "2") of the last Get-Notifications call.</summary>
        public string CurrentNotificationCenterVersion { get; set; }

        public static NotificationCenterAgent GetInstance()
        {
            return Instance.Value;
        }

        /// <summary>
        /// WindowsToastMessage (version 1) lists the text entries that came from toasts, without the in-app tiles.
        /// </summary>
        public IEnumerable<WebAppNotificationRequest> GetNotifications(GetNotificationCategory category, Constants.SearchNotificationMessageType messageType)
        {
            bool? read = category == GetNotificationCategory.Unread ? false : (bool?)null;
            switch (messageType)
            {
                case Constants.SearchNotificationMessageType.OnlyText:
                    return _repository.GetNotifications(read, Constants.WebAppNotificationMessageType.OnlyText).ToList();
                case Constants.SearchNotificationMessageType.OnlyImage:
                    return _repository.GetNotifications(read, Constants.WebAppNotificationMessageType.OnlyImage).ToList();
                case Constants.SearchNotificationMessageType.WindowsToastMessage:
                    return _repository.GetNotifications(read, Constants.WebAppNotificationMessageType.OnlyText)
                        .Where(x => !IsInappTile(x.Category)).ToList();
                default:
                    return _repository.GetNotifications(read, Constants.WebAppNotificationMessageType.All).ToList();
            }
        }

        public int GetNotificationsCount(GetNotificationCategory category, Constants.SearchNotificationMessageType messageType)
        {
            return GetNotifications(category, messageType).Count();
        }

        public WebAppNotification GetSingleNotification(Guid messageId)
        {
            return _repository.GetSingleNotification(messageId);
        }

        public void DeleteNotifications(List<Guid> messageIds)
        {
            _repository.DeleteNotifications(messageIds);
            BadgeServiceHelper.GetInstance().UpdateBadges();
        }

        public void SetNotificationToRead(List<Guid> messageIds)
        {
            _repository.SetNotificationToRead(messageIds);
            BadgeServiceHelper.GetInstance().UpdateBadges();
        }

        /// <summary>Marks the entries read and returns the in-app tiles among them.</summary>
        public List<WebAppNotification> SetNotificationToReadAndReturnInappMsgs(List<Guid> messageIds)
        {
            var inappMsgs = messageIds.Select(GetSingleNotification).Where(x => x != null && IsInappTile(x.Category)).ToList();
            SetNotificationToRead(messageIds);
            return inappMsgs;
        }

        public bool? AddNotification(AddNotificationRequest request)
        {
            return Add(WebAppNotification.FromAddNotificationRequest(request), request.Title, "Add-Notification");
        }

        /// <summary>
        /// A message that could not be shown as a toast goes to the notification center, with the substitutions
        /// stored for it applied first.
        /// </summary>
        public bool? AddNotification(Message message, string reason)
        {
            MessageResourceModifier.ResolveResource(new MessageResourceRepository().GetResource(message.Id), message,
                MachineInformationAgent.GetInstance().GetSystemInformation());
            return AddNotificationWithoutSubstitution(message, reason);
        }

        public bool? AddNotificationWithoutSubstitution(Message message, string reason)
        {
            try
            {
                return Add(WebAppNotification.FromMessage(message), message.Title, reason, message);
            }
            catch (Exception ex)
            {
                LogUtil.Logger.Error($"NotificationCenterAgent: message {message?.Id} can't be added. ErrMsg: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Only one promo tile is kept: the message that started showing last replaces the stored ones. Returns
        /// the message added, or null.
        /// </summary>
        public Message AddNotificationForInappPromoTile(List<Message> messages)
        {
            var latest = messages?.OrderByDescending(m => ParseDate(m.DisplayStartDate)).FirstOrDefault();
            var notification = latest == null ? null : WebAppNotification.FromInappPromoMessage(latest);
            if (notification == null)
            {
                return null;
            }

            var stale = _repository.GetInappPromoTileNotifications().Select(x => x.MessageId).Where(id => id != latest.Id).ToList();
            if (Add(notification, latest.Title, InappPromoTile, latest) != true)
            {
                return null;
            }

            _repository.DeleteNotifications(stale);
            return latest;
        }

        public void AddNotificationForInappMessageTile(Message message)
        {
            AddNotificationWithoutSubstitution(message, InappMessageTile);
        }

        public bool NeedMessageCenterPromoTile()
        {
            return IsHypothesisOn("MessageCenterPromoTile");
        }

        public bool NeedMessageCenterPromoTextTile()
        {
            return IsHypothesisOn("MessageCenterPromoTextTile");
        }

        /// <summary>
        /// Daily: deletes the expired entries, sends the daily statistics when the cloud setting asks for them,
        /// and refreshes the badge.
        /// </summary>
        public Task ManageDailyEvent()
        {
            return Task.Run(() =>
            {
                try
                {
                    var expired = _repository.GetExpiredNotification().Select(x => x.MessageId).ToList();
                    LogUtil.Logger.Info($"NotificationCenterAgent: deleting {expired.Count} expired notifications.");
                    _repository.DeleteNotifications(expired);

                    var settings = NotificationCenterSettings.Instance;
                    if (settings.IsSendDailyStatisticsMetricsEnabled)
                    {
                        SendDailyStatistics(settings.DailyStatisticsMetricsBatchSize);
                    }

                    BadgeServiceHelper.GetInstance().UpdateBadges();
                }
                catch (Exception ex)
                {
                    LogUtil.Logger.Error("NotificationCenterAgent: ManageDailyEvent failed. ErrMsg: " + ex.Message);
                }
            });
        }

        private bool? Add(WebAppNotification notification, string title, string reason, Message message = null)
        {
            if (!NotificationCenterSettings.Instance.IsAllowAddNotification(notification))
            {
                return false;
            }

            if (!_repository.AddNotification(notification))
            {
                return false;
            }

            LogUtil.Logger.Info($"NotificationCenterAgent: {notification.MessageId} added ({reason}).");
            EventLogger.GetInstance().Log(EventFactory.CreateAddNewNotificationEvent(message?.Association, notification.MessageId.ToString(),
                notification.Initiative, DateTime.UtcNow.Ticks.ToString(), title));
            BadgeServiceHelper.GetInstance().UpdateBadges();
            return true;
        }

        private void SendDailyStatistics(int batchSize)
        {
            var date = DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);
            var items = _repository.GetNotifications(null).Select(x => new BatchMetricsEventItem
            {
                EventType = 0,
                EventName = "NotificationCenter-Statistics",
                EventDate = date,
                EData = new Dictionary<string, string>
                {
                    { "MessageId", x.MessageId.ToString() },
                    { "Category", x.Category },
                    { "Read", x.Read.ToString() },
                },
            }).ToList();
            for (var i = 0; i < items.Count; i += Math.Max(batchSize, 1))
            {
                EventLogger.GetInstance().LogBatchMetrics(new BatchMetricsEventPayload
                {
                    AppName = Constants.AddinName,
                    AppVersion = Constants.AddinVersion,
                    EventDate = date,
                    EventData = items.Skip(i).Take(Math.Max(batchSize, 1)).ToArray(),
                });
            }
        }

        private static bool IsInappTile(string category)
        {
            return InappPromoTile.Equals(category, StringComparison.InvariantCultureIgnoreCase)
                || InappMessageTile.Equals(category, StringComparison.InvariantCultureIgnoreCase);
        }

        private static DateTimeOffset ParseDate(string value)
        {
            return DateTimeOffset.TryParse(value, out var date) ? date : DateTimeOffset.MinValue;
        }

        /// <summary>A tile kind is shown unless its hypothesis group says "false".</summary>
        private static bool IsHypothesisOn(string name)
        {
            return !bool.TryParse(DeviceFilterHelper.GetHypothesisGroup(name), out var on) || on;
        }
    }
}
