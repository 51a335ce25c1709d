/*
 * Two schedule-store contracts: one maps message IDs to scheduled times, and the other also
 * records session ID text for promotional items. Both allow removal by message ID or by integer
 * key, and lookups by message ID return sequences rather than single items.
 */
using System;
using System.Collections.Generic;

namespace GenericMessagingAddin.Services.Repositories.Schedule
{
    public interface IMessageScheduleAgent
    {
        bool AddToSchedule(Guid messageId, DateTime scheduledDateTime);
        bool RemoveFromSchedule(Guid messageId);       
        bool RemoveFromSchedule(int key);
        IEnumerable<ScheduledItem> GetAllScheduled();
        IEnumerable<ScheduledItem> GetSchedule(Guid messageId);
    }

    public interface INoRequestedMessageScheduleAgent
    {
        bool AddToSchedule(Guid messageId, DateTime scheduledDateTime, string sessionIdText);
        bool RemoveFromSchedule(Guid messageId);
        bool RemoveFromSchedule(int key);
        IEnumerable<PromotionalMessageScheduledItem> GetAllScheduled();
        IEnumerable<PromotionalMessageScheduledItem> GetSchedule(Guid messageId);
    }
}
