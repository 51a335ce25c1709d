/*
 * Declares a contract for registering a schedule from ScheduleSubArgs, unregistering by task name,
 * reading a schedule's next run time and listing event subscriptions.
 */
using System;
using Evritra.VantageService.Utilities.EventHub.Subscription;
using Evritra.VantageService.Utilities.EventHub.Subscription.SubArgs;
namespace NormeVik.Core.Wrapper.Interfaces
{
    public interface IEventHelperWrapper
    {
        int RegisterEvent(ScheduleSubArgs eventSubArgs);
        int UnRegisterScheduleEvent(string taskName);
        DateTime GetNextRunTime(string scheduleName);
        EventSubscription[] GetEventSubscription();
    }
}
