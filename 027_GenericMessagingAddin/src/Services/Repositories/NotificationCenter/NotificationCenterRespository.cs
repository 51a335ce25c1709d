/*
 * Keeps web app notifications in a shared table and answers queries about them.
 * WebAppNotificationRepository gets the table's single instance and creates the table in its
 * constructor, then forwards most calls. It adds an insert-or-update step guarded by a static
 * event, per-id loops for marking notifications read and deleting them, and a mixed text-and-image
 * query. Image is a separate XML-serializable type whose src attribute maps to Url.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GenericMessagingAddin.Model;
using GenericMessagingAddin.Services.Repositories.SQLite;
using Evritra.VantageService.Utilities;

namespace GenericMessagingAddin.Services.Repositories.NotificationCenter
{
    public class WebAppNotificationRepository
    {
        /// <summary>
        /// The event is static and created signaled, so the first AddNotification passes at once,
        /// and each call lets the next one in when it sets the event in finally. As a result, the
        /// exists check and the insert or update run for one caller at a time across all instances.
        /// </summary>
        private static AutoResetEvent _addActionAutoResetEvent = new AutoResetEvent(true);
        private WebAppNotificationTable _notificationTable;

        public WebAppNotificationRepository()
        {
            Initialize();
        }

        public bool AddNotification(WebAppNotification notification)
        {
            try
            {
                _addActionAutoResetEvent.WaitOne();
                // An existing message id turns the add into an update, so a repeated id is updated
                // rather than added again.
                if (_notificationTable.ExistsNotifications(notification.MessageId))
                    return UpdateNotification(notification);

                return _notificationTable.AddNotification(notification);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("WebAppNotificationRepository : Error while add notification: " + e.Message);
                return false;
            }
            finally
            {
                _addActionAutoResetEvent.Set();
            }
        }

        public bool SetNotificationToRead(IEnumerable<Guid> messageIds)
        {
            bool result = true;
            // Every id is tried even after one fails. The result is false if any update failed,
            // and true for an empty list.
            messageIds.ToList().ForEach(mId =>
            {
                if (!_notificationTable.SetNotificationToRead(mId))
                    result = false;
            });

            return result;
        }

        public WebAppNotification GetSingleNotification(Guid msgId)
        {
            return _notificationTable.GetSingleNotification(msgId);
        }

        public IEnumerable<WebAppNotification> GetNotifications(bool? read, Constants.WebAppNotificationMessageType msgType = Constants.WebAppNotificationMessageType.All)
        {
            switch (msgType)
            {
                // All returns every text notification plus at most one image notification, the
                // first the table returns. For example, three text and two image notifications
                // give four items.
                case Constants.WebAppNotificationMessageType.All:
                    List<WebAppNotification> txtMessages = _notificationTable.GetNotifications(read, Constants.WebAppNotificationMessageType.OnlyText).ToList();
                    List<WebAppNotification> imgMessages = _notificationTable.GetNotifications(read, Constants.WebAppNotificationMessageType.OnlyImage).ToList();
                    if (imgMessages.Any())
                        txtMessages.Add(imgMessages[0]);

                    return txtMessages;
                case Constants.WebAppNotificationMessageType.OnlyImage:
                    return _notificationTable.GetNotifications(read, Constants.WebAppNotificationMessageType.OnlyImage);
                case Constants.WebAppNotificationMessageType.OnlyText:
                    return _notificationTable.GetNotifications(read, Constants.WebAppNotificationMessageType.OnlyText);
                // Any other enum value yields an empty sequence.
                default:
                    return Enumerable.Empty<WebAppNotification>();
            }
        }

        public IEnumerable<WebAppNotification> GetExpiredNotification()
        {
            // Asks the table directly with null and the All type, unlike GetNotifications, then
            // keeps those whose IsExpired is true. The filter is lazy and runs when the result is
            // enumerated.
            return _notificationTable.GetNotifications(null, Constants.WebAppNotificationMessageType.All).Where(x => x.IsExpired());
        }

        public int GetNotificationCount(bool? read = null)
        {
            return _notificationTable.GetNotificationCount(read);
        }
        
        public IEnumerable<WebAppNotification> GetInappPromoTileNotifications()
        {
            return _notificationTable.GetInappPromoTileNotifications();
        }

        public bool DeleteNotifications(IEnumerable<Guid> messageIds)
        {
            bool isDeleted = true;
            // Ids missing from the table are logged and skipped without changing the result. False
            // means at least one existing id could not be deleted.
            foreach (Guid id in messageIds)
            {
                if (!_notificationTable.ExistsNotifications(id))
                {
                    LogUtil.Logger.Warn("WebAppNotificationRepository : notification id to delete not found");
                    continue;
                }

                if (!_notificationTable.DeleteNotification(id))
                    isDeleted = false;
            }

            return isDeleted;
        }

        private bool UpdateNotification(WebAppNotification notification)
        {
            return _notificationTable.UpdateNotification(notification);
        }

        private void Initialize()
        {
            // Every repository object shares this one table instance, so the static event guards
            // all of them together.
            _notificationTable = WebAppNotificationTable.GetInstance();
            _notificationTable.CreateTable();
            LogUtil.Logger.Info("WebAppNotificationRepository : Notification has sucessfully initialized.");
        }
    }

    public class Image
    {
        /// <summary>
        /// Serialized as the src attribute of the element rather than as a child element.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("src")]
        public string Url;
    }
}
