/*
 * Notification selection values, All as 0 and Unread as 1.
 */
namespace GenericMessagingAddin.PayloadTypes.NotificationCenterContract
{
    public enum GetNotificationCategory
    {
        All,
        Unread
    }
}
