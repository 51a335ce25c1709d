/*
 * Enumerates message scenarios, numbered from zero in declared order.
 */
namespace GenericMessagingAddin.Model
{
    public enum MeesageScenario
    {
        Normal,
        Alarm,
        Reminder,
        IncomingCall,
        Urgent,
        SameTimeAllowed
    }
}
