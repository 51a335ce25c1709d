using System;
using Evritra.VantageService.Utilities.EventHub;
using Evritra.VantageService.Utilities.EventHub.Subscription;
using Evritra.VantageService.Utilities.EventHub.Subscription.SubArgs;
using NormeVik.Core.Wrapper.Interfaces;

namespace NormeVik.Core.Wrapper
{
    public class DateTimeWrapper : IDateTimeWrapper
    {
        public DateTime Now => DateTime.Now;
    }

    /// <summary>The service's event hub, for the scan schedules.</summary>
    public class EventHelperWrapper : IEventHelperWrapper
    {
        public int RegisterEvent(ScheduleSubArgs eventSubArgs) => EventHelper.RegisterEvent(eventSubArgs);
        public int UnRegisterScheduleEvent(string taskName) => EventHelper.UnRegisterScheduleEvent(taskName);
        public DateTime GetNextRunTime(string scheduleName) => EventHelper.GetNextRunTime(scheduleName);
        public EventSubscription[] GetEventSubscription() => EventHelper.GetEventSubscription();
    }
}
