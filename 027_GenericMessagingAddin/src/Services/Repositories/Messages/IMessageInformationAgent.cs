/*
 * Contract for a store of MessageInformationItem entries found by message ID, optionally narrowed
 * by an association string. Adding and removing report success as booleans, and lookups return
 * sequences rather than single items.
 */
using GenericMessagingAddin.Model;
using System;
using System.Collections.Generic;

namespace GenericMessagingAddin.Services.Repositories.Messages
{
    /// <summary>
    /// Message information like app ID
    /// </summary>
    internal interface IMessageInformationAgent
    {
        bool AddToInformation(MessageInformationItem item);

        IEnumerable<MessageInformationItem> GetAllMessageInformation();

        IEnumerable<MessageInformationItem> GetMessageInformation(Guid messageId, string association);

        IEnumerable<MessageInformationItem> GetMessageInformation(Guid messageId);

        bool RemoveInformation(Guid messageId, string association);
    }
}
