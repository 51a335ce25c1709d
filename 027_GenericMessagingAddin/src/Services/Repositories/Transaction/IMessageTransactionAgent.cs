using System;
using System.Collections.Generic;

namespace GenericMessagingAddin.Services.Repositories.Transaction
{
    public interface IMessageTransactionAgent
    {        
        /// <summary>
        /// Returns every transaction type for the message; the overload below narrows this to one
        /// type.
        /// </summary>
        IEnumerable<TransactionItem> GetHistory(Guid messageId);       
        IEnumerable<TransactionItem> GetHistory(Guid messageId, TransactionType type);
        IEnumerable<TransactionItem> GetAllHistory();
        bool RecordTransaction(Guid messageId, TransactionType type);        
        IEnumerable<TransactionItem> GetHistoryForCategory(string categoryId, TransactionType type, TimeSpan timespan);
        DateTime GetLatestDisplayedTime();
    }

    /// <summary>
    /// Transaction types
    /// </summary>
    /// <remarks>The numerical order must not be changed as the DB depends on this size data type (integer)</remarks>
    public enum TransactionType
    {
        /// <summary>
        /// A new type needs a fresh number after 8, because reusing a number reinterprets stored
        /// rows.
        /// </summary>
        None = 0,
        Installed = 1,
        Requested = 2,
        Scheduled = 3,
        Queued = 4,
        Displayed = 5,
        Clicked = 6,
        Closed = 7,
        Error = 8
    }
}
