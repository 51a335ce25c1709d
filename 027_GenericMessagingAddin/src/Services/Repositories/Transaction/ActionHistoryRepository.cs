/*
 * Wraps the shared MessageTransactionTable to record and query message transaction history,
 * turning most table errors into logged empty results. The constructor fetches the table singleton
 * and calls its CreateTable before any query, so every new instance makes sure the table exists.
 * Each query method starts from an empty list and returns it unchanged when the input fails its
 * guard or the table call throws. RecordTransaction passes straight through with no catch.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GenericMessagingAddin.Services.Repositories.SQLite;
using Evritra.VantageService.Utilities.LogUtil;
using System.Linq;

namespace GenericMessagingAddin.Services.Repositories.Transaction
{
    public class ActionHistoryRepository : IMessageTransactionAgent
    {
        private MessageTransactionTable _transactionTable;
        public ActionHistoryRepository()
        {
            Initialize();
        }

        /// <summary>
        /// Builds a window that ends now and reaches back by timespan, formats both ends as
        /// sortable local-time text in the invariant culture, and passes them to the table. For
        /// example, a two-hour span requested at 14:30:00 gives a start of 12:30:00 and an end of
        /// 14:30:00 on that day. A null or empty categoryId, or any error, yields an empty list.
        /// </summary>
        public IEnumerable<TransactionItem> GetHistoryForCategory(string categoryId, TransactionType type, TimeSpan timespan)
        {
            IEnumerable<TransactionItem> history = new List<TransactionItem>();
            try
            {
                if (!string.IsNullOrEmpty(categoryId))
                {
                    DateTime startDateTime = DateTime.Now - timespan; 
                    DateTime endDateTime = DateTime.Now; 

                    string start = startDateTime.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                    string end = endDateTime.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

                    history = _transactionTable.GetHistoryForCategory(categoryId,type, start, end);
                }
            }
            catch (Exception e)
            {
                Logger.Error("ActionHistoryRepository : History not retrived by GetHistory. ErrMsg:" + e.Message);
            }
            return history;
        }

        public DateTime GetLatestDisplayedTime()
        {
            try
            {
                // ElementAt(0) throws when the table returns no rows; the catch then logs the
                // error and the method returns DateTime.MinValue, so MinValue stands for either no
                // displayed entry or a failed read.
                TransactionItem item = _transactionTable.GetLatestDisplayedFromHistory().ElementAt(0);

                return item.Occurance;
            }
            catch (Exception e)
            {
                Logger.Error("ActionHistoryRepository : History not retrived by GetLatestDisplayedTime. error: " + e.Message);
            }
            return DateTime.MinValue;
        }

        public IEnumerable<TransactionItem> GetHistory(Guid messageId, TransactionType action)
        {
            IEnumerable<TransactionItem> history = new List<TransactionItem>();
            try
            {
                // Guid.Empty is rejected before any query and yields an empty list.
                if (messageId != Guid.Empty)
                {
                    history = _transactionTable.GetHistory(messageId,action);
                }
            }
            catch (Exception e)
            {
                Logger.Error("ActionHistoryRepository : History not retrived by GetHistory. ErrMsg:" + e.Message);
            }
            return history;
        }

        public IEnumerable<TransactionItem> GetAllHistory()
        {
            IEnumerable<TransactionItem> history = new List<TransactionItem>();
            try
            {
                history = _transactionTable.GetAllHistory();

            }
            catch (Exception e)
            {
                Logger.Error("ActionHistoryRepository : History not retrived by GetAllHistory. ErrMsg:" + e.Message);
            }
            return history;
        }

        public IEnumerable<TransactionItem> GetHistory(Guid messageId)
        {
            IEnumerable<TransactionItem> history = new List<TransactionItem>();
            try
            {
                if (messageId != Guid.Empty)
                {
                    history = _transactionTable.GetHistory(messageId);
                }
            }
            catch (Exception e)
            {
                Logger.Error("ActionHistoryRepository : History not retrived by GetHistory. ErrMsg:" + e.Message);
            }
            return history;
        }

        /// <summary>
        /// There is no catch here, so anything MessageTransactionTable.RecordTransaction throws
        /// reaches the caller.
        /// </summary>
        public bool RecordTransaction(Guid messageId, TransactionType type)
        {
            return _transactionTable.RecordTransaction(messageId, type);
        }

        private void Initialize()
        {
            _transactionTable = MessageTransactionTable.GetInstance();
            _transactionTable.CreateTable();
            Logger.Info("ActionHistoryRepository : Action history has sucessfully initialized.");
        }

        /// <summary>
        /// Fixes the transaction type to Displayed and otherwise behaves like
        /// GetHistoryForCategory.
        /// </summary>
        private IEnumerable<TransactionItem> GetDisplayedHistoryForCategory(string categoryId, TimeSpan timespan)
        {
            return GetHistoryForCategory(categoryId, TransactionType.Displayed, timespan);
        }
    }

    /// <summary>
    /// Immutable value holding one history entry: what happened, to which message, and when.
    /// </summary>
    public struct TransactionItem
    {
        public TransactionItem(TransactionType action, Guid messageId, DateTime occurance)
        {
            Type = action;
            MessageId = messageId;
            Occurance = occurance;
        }

        public TransactionType Type { get; }

        public Guid MessageId { get; }

        public DateTime Occurance { get; }
    }
}
