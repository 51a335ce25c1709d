using System;
using System.Collections.Generic;
using GenericMessagingAddin.Services.Repositories.SQLite;
using Evritra.VantageService.Utilities.LogUtil;

namespace GenericMessagingAddin.Services.Repositories.Schedule
{
    /// <summary>
    /// Defines a NoRequestedMessageScheduleRepository component
    /// </summary>
    public class NoRequestedMessageScheduleRepository : INoRequestedMessageScheduleAgent
    {
        /// <summary>
        /// Defines an NoRequestedMessageScheduleTable object
        /// </summary>
        private NoRequestedMessageScheduleTable _messageScheduleTable;

        /// <summary>
        /// Initializes a new instance of the NoRequestedMessageScheduleRepository class
        /// </summary>
        public NoRequestedMessageScheduleRepository()
        {
            // Construction creates the table if needed.
            Initialize();
        }

        /// <summary>
        /// Adds event to the Schedule
        /// </summary>
        /// <param name="messageId">The message id value of the desired message</param>
        /// <param name="scheduledDateTime">The date to schedule</param>
        /// <param name="sessionIdText">The session id value of the desired message</param>
        /// <returns>True if the message is successfully scheduled otherwise false</returns>
        public bool AddToSchedule(Guid messageId, DateTime scheduledDateTime, string sessionIdText)
        {
            // The session id is passed through unchanged; no check is made here for null or empty
            // text.
            return _messageScheduleTable.AddToSchedule(messageId, scheduledDateTime, sessionIdText);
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
        public IEnumerable<PromotionalMessageScheduledItem> GetAllScheduled()
        {
            // Initialised to an empty list so a failed read yields empty, not null, results.
            IEnumerable<PromotionalMessageScheduledItem> schedule = new List<PromotionalMessageScheduledItem>();
            try
            {
                schedule = _messageScheduleTable.GetAllScheduled();
            }
            catch (Exception ex)
            {
                Logger.Error("NoRequestedMessageScheduleRepository : schedule not retrived by GetAllScheduled. ErrMsg:" + ex.Message);
            }
            return schedule;
        }

        /// <summary>
        /// Gets all schedule for a message id from the Schedule
        /// </summary>
        /// <returns>a collection ScheduledItems representing all schedule for a message id from the schedule</returns>
        public IEnumerable<PromotionalMessageScheduledItem> GetSchedule(Guid messageId)
        {
            IEnumerable<PromotionalMessageScheduledItem> schedule = new List<PromotionalMessageScheduledItem>();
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
                Logger.Error("NoRequestedMessageScheduleRepository : schedule not retrived by GetSchedule. ErrMsg:" + ex.Message);
            }
            return schedule;
        }

        /// <summary>
        /// Initializes the internal no requested message mesage schedule, creates a message schedule table if needed
        /// </summary>
        private void Initialize()
        {
            _messageScheduleTable = NoRequestedMessageScheduleTable.GetInstance();
            _messageScheduleTable.CreateTable();
            Logger.Info("NoRequestedMessageScheduleRepository : Action schedule has sucessfully initialized.");
        }
    }
}
