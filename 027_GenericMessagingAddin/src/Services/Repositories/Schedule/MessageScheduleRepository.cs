using System;
using System.Collections.Generic;
using GenericMessagingAddin.Services.Repositories.SQLite;
using Evritra.VantageService.Utilities.LogUtil;

namespace GenericMessagingAddin.Services.Repositories.Schedule
{
    /// <summary>
    /// Defines a struct that presents an item in the Message Schedule table
    /// </summary>
    public struct ScheduledItem
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="key">unique key</param>
        /// <param name="messageId">message id</param>
        /// <param name="requested">time of schedule original request</param>
        /// <param name="scheduled">time scheduled</param>
        public ScheduledItem(int key, Guid messageId, DateTime requested, DateTime scheduled)
        {
            Key = key;
            MessageId = messageId;
            Requested = requested;
            Scheduled = scheduled;
        }

        /// <summary>
        /// Gets Key
        /// </summary>
        public int Key { get; }

        /// <summary>
        /// Gets Message ID
        /// </summary>
        public Guid MessageId { get; }

        /// <summary>
        /// Gets requested time
        /// </summary>
        public DateTime Requested { get; }

        /// <summary>
        /// Gets scheduled time
        /// </summary>
        public DateTime Scheduled { get; }
    }

    /// <summary>
    /// Defines a class that presents an item in the No Requested Message Schedule table
    /// </summary>
    public class PromotionalMessageScheduledItem
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="key">unique key</param>
        /// <param name="messageId">message id</param>
        /// <param name="requested">time of schedule original request</param>
        /// <param name="scheduled">time scheduled</param>
        /// <param name="sessionId">promotion session id</param>
        public PromotionalMessageScheduledItem(int key, Guid messageId, DateTime requested, DateTime scheduled, string sessionId)
        {
            Key = key;
            MessageId = messageId;
            Requested = requested;
            Scheduled = scheduled;
            SessionId = sessionId;
        }

        /// <summary>
        /// Gets Key
        /// </summary>
        public int Key { get; }

        /// <summary>
        /// Gets Message ID
        /// </summary>
        public Guid MessageId { get; }

        /// <summary>
        /// Gets requested time
        /// </summary>
        public DateTime Requested { get; }

        /// <summary>
        /// Gets scheduled time
        /// </summary>
        public DateTime Scheduled { get; }

        /// <summary>
        /// Gets session id
        /// </summary>
        public string SessionId { get; }
    }

    /// <summary>
    /// Defines a MessageScheduleRepository component
    /// </summary>
    public class MessageScheduleRepository : IMessageScheduleAgent
    {
        /// <summary>
        /// Defines an MessageScheduleTable object
        /// </summary>
        private MessageScheduleTable _messageScheduleTable;

        /// <summary>
        /// Initializes a new instance of the MessageScheduleRepository class
        /// </summary>
        public MessageScheduleRepository()
        {
            // Creating a repository ensures the table exists, so construction touches the database
            // and can fail there.
            Initialize();
        }

        /// <summary>
        /// Adds event to the Schedule
        /// </summary>
        /// <param name="messageId">The message id value of the desired message</param>
        /// <param name="scheduledDateTime">The date to schedule</param>
        /// <returns>True if the message is successfully scheduled otherwise false</returns>
        public bool AddToSchedule(Guid messageId, DateTime scheduledDateTime)
        {
            // Errors are not caught here; what happens on failure depends on MessageScheduleTable.
            return _messageScheduleTable.AddToSchedule(messageId, scheduledDateTime);
        }

        /// <summary>
        /// Removes an item from the Schedule
        /// </summary>
        /// <param name="messageId">The messageId value of the desired message to unschedule</param>
        /// <returns>True if the item is successfully removed otherwise false</returns>
        public bool RemoveFromSchedule(Guid messageId)
        {
            return _messageScheduleTable.RemoveFromSchedule(messageId);
        }

        /// <summary>
        /// Removes an item from the Schedule
        /// </summary>
        /// <param name="key">The key value of the desired message to unschedule</param>
        /// <returns>True if the item is successfully removed otherwise false</returns>
        public bool RemoveFromSchedule(int key)
        {
            return _messageScheduleTable.RemoveFromSchedule(key);
        }

        /// <summary>
        /// Gets all entries in the Schedule
        /// </summary>
        /// <returns>a collection ScheduledItems representing all items in the schedule</returns>
        public IEnumerable<ScheduledItem> GetAllScheduled()
        {
            return _messageScheduleTable.GetAllScheduled();
        }

        /// <summary>
        /// Gets all schedule for a message id from the Schedule
        /// </summary>
        /// <returns>a collection ScheduledItems representing all schedule for a message id from the schedule</returns>
        public IEnumerable<ScheduledItem> GetSchedule(Guid messageId)
        {
            // Starts as an empty list so an empty id or a failed lookup returns an empty
            // collection, never null.
            IEnumerable<ScheduledItem> schedule = new List<ScheduledItem>();
            try
            {
                // Validate if message is not empty
                if (messageId != Guid.Empty)
                {
                    schedule = _messageScheduleTable.GetSchedule(messageId);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and an empty schedule returned, so callers cannot tell a
                // failure from no entries.
                Logger.Error("MessageScheduleRepository : History not retrived by GetHistory. ErrMsg:" + ex.Message);
            }
            return schedule;
        }

        /// <summary>
        /// Initializes the internal message mesage schedule, creates a message schedule table if needed
        /// </summary>
        private void Initialize()
        {
            _messageScheduleTable = MessageScheduleTable.GetInstance();
            _messageScheduleTable.CreateTable();
            Logger.Info("MessageScheduleRepository : Action history has sucessfully initialized.");
        }
    }
}
