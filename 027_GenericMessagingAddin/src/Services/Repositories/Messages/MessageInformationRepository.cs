/*
 * Stores per-message information records through a shared table class from the SQLite
 * repositories. MessageInformationItem carries one record, with its priority, preference type and
 * dates held as strings. MessageInformationRepository fetches the table's single instance and
 * creates the table in its constructor, so later calls can go straight to the table. Each public
 * method passes its arguments through unchanged and returns the table's result.
 */
using System;
using System.Collections.Generic;
using GenericMessagingAddin.Services.Repositories.SQLite;
using Evritra.VantageService.Utilities;

namespace GenericMessagingAddin.Services.Repositories.Messages
{
    /// <summary>
    /// Being a struct with settable properties, a record taken from a returned sequence is a copy,
    /// and changing it does not affect the stored row or other copies.
    /// </summary>
    public struct MessageInformationItem
    {
        /// <summary>
        /// Dates arrive as strings, so any parsing or ordering by date is left to whoever reads
        /// them.
        /// </summary>
        public MessageInformationItem(
            Guid messageId,
            string association,
            string friendlyName,
            string priority,
            string preferenceType,
            string displayStartDate,
            string dateLastUpdated)
        {
            MessageId = messageId;
            Association = association;
            FriendlyName = friendlyName;
            Priority = priority;
            PreferenceType = preferenceType;
            DisplayStartDate = displayStartDate;
            DateLastUpdated = dateLastUpdated;
        }

        public Guid MessageId { get; set; }

        public string Association { get; set; }

        public string FriendlyName { get; set; }

        public string PreferenceType { get; set; }

        public string Priority { get; set; }

        public string DisplayStartDate { get; set; }

        public string DateLastUpdated { get; set; }
    }

    public class MessageInformationRepository : IMessageInformationAgent
    {
        /// <summary>
        /// Points at the table's shared instance, so every repository object works on the same
        /// table.
        /// </summary>
        private MessageInformationTable _messageInformationTable;

        public MessageInformationRepository()
        {
            Initialize();
        }

        public bool AddToInformation(MessageInformationItem item)
        {
            return _messageInformationTable.AddToInformation(item);
        }

        public IEnumerable<MessageInformationItem> GetAllMessageInformation()
        {
            return _messageInformationTable.GetAllMessageInformation();
        }

        public IEnumerable<MessageInformationItem> GetMessageInformation(Guid messageId, string association)
        {
            return _messageInformationTable.GetMessageInformation(messageId, association);
        }

        public IEnumerable<MessageInformationItem> GetMessageInformation(Guid messageId)
        {
            return _messageInformationTable.GetMessageInformation(messageId);
        }

        public bool RemoveInformation(Guid messageId, string association)
        {
            return _messageInformationTable.RemoveInformation(messageId, association);
        }

        private void Initialize()
        {
            _messageInformationTable = MessageInformationTable.GetInstance();
            // CreateTable runs on each construction, before any method here touches the table.
            _messageInformationTable.CreateTable();

            LogUtil.Logger.Info("MessageInformationRepository : Message information has successfully initialized.");
        }
    }
}
