/*
 * Enumerates message source kinds, numbered from zero in declared order.
 */
namespace GenericMessagingAddin.Model
{
    public enum MessageSourceType
    {
        UPE,
        CMS,
        SLRecs,
        AITrail
    }
}
