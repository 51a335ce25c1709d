/*
 * Two notification query kinds, Count as 0 and Content as 1.
 */
namespace GenericMessagingAddin.PayloadTypes.NotificationCenterContract
{
    public enum GetNotificationType
    {
        Count,
        Content,
    }
}
