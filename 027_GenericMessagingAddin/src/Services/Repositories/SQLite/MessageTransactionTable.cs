/*
 * Records and reads message events in the MessageHistory SQLite table. Each row holds the message
 * id as text, the event type both as its numeric value and as its name, and a timestamp text.
 * Every statement goes through the shared MessagingDatabase singleton, which opens and closes its
 * connection on each call, and CreateTable has to have run before the insert and select methods
 * find the table. Writes log errors and return false instead of throwing, while reads log and
 * rethrow. Every read passes its DataTable to GetTableInfo, which turns each row into a
 * TransactionItem.
 */
using GenericMessagingAddin.Services.Repositories.Transaction;
using Evritra.VantageService.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;

namespace GenericMessagingAddin.Services.Repositories.SQLite
{
    /// <summary>
    /// The message transaction datatable helper class.
    /// </summary>
    internal class MessageTransactionTable
    {
        /// <summary>
        /// Only CreateTable uses this constant; the insert and select statements spell out
        /// MessageHistory themselves, so a rename has to change both.
        /// </summary>
        private const string TABLENAME = "MessageHistory";

        /// <summary>
        /// Lazily created single instance.
        /// </summary>
        private static readonly Lazy<MessageTransactionTable> Instance = new Lazy<MessageTransactionTable>(() => new MessageTransactionTable());

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageTransactionTable"/> class.
        /// Make constrcutor as private to make it uncreatable. 
        /// </summary>
        private MessageTransactionTable()
        {
        }

        /// <summary>
        /// Gets the instance of MessageTransactionTable.
        /// </summary>
        /// <returns>MessageTransactionTable instance.</returns>
        public static MessageTransactionTable GetInstance()
        {
            // Lazy's default mode runs the factory once even when first calls race, so every
            // caller shares one instance.
            return Instance.Value;
        }

        #region Create Table

        /// <summary>
        /// Create the message histroy database table.
        /// </summary>
        /// <returns> bool. </returns>
        public bool CreateTable()
        {
            try
            {
                // Returns true both when the table is created and when it already exists.
                return this.CreateTable(TABLENAME);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("MessageTransactionTable : Exception while creating table. ErrMsg:" + e.Message);
                throw e;
            }
        }
        #endregion

        #region Get Latest Displayed History

        /// <summary>
        /// Get latest displayed history from databse
        /// </summary>
        /// <returns>Collection of Transaction Items.</returns>
        public IEnumerable<TransactionItem> GetLatestDisplayedFromHistory()
        {
            try
            {
                // Picks the newest row whose ActionType holds the name text written by
                // ToString("g"), so it matches rows stored for the Displayed member. Occurance is
                // fixed-width, zero-padded text, so descending text order is newest first, and
                // LIMIT 1 gives a list of zero or one item.
                string sqlStmt = "SELECT * FROM MessageHistory WHERE ActionType = 'Displayed' ORDER BY Occurance DESC LIMIT 1";
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStmt))
                {
                    // ExecuteQuery loads the whole result into a DataTable and closes the
                    // connection before returning, so the command can be disposed right after.
                    DataTable messageHistory = MessagingDatabase.GetInstance().ExecuteQuery(cmd);
                    return this.GetTableInfo(messageHistory);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("MessageTransactionTable : Exception while get latest displayed history.");
                throw e;
            }
        }
        #endregion

        #region Add Records

        /// <summary>
        /// Record it and add to the History database.
        /// </summary>
        /// <param name="record">Transcation Record.</param>
        /// <returns>bool.</returns>
        public bool AddRecord(TransactionItem record)
        {
            try
            {
                // An empty Guid is refused without touching the database and yields false.
                if (record.MessageId != Guid.Empty)
                {
                    DateTime occurance = record.Occurance;
                    Guid messageId = record.MessageId;

                    // "d" gives the enum's numeric value as text, e.g. a member valued 2 gives
                    // "2"; a value outside the Int16 range throws here and ends in the catch,
                    // returning false.
                    Int16 historyActionID = Convert.ToInt16(record.Type.ToString("d"));
                    // "g" gives the member name, which is what the ActionType filters in the reads
                    // compare against.
                    string historyAction = record.Type.ToString("g");
                    // Stored to whole seconds with no offset; the fixed pattern keeps text order
                    // equal to time order, and datetime() in GetHistoryForCategory can read it.
                    string occuranceTimeText = occurance.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

                    using (SQLiteCommand cmd = new SQLiteCommand("INSERT INTO MessageHistory (MessageID,ActionTypeID,ActionType,Occurance) values(@messageId,@actionTypeId,@actionType,@occuranceTimeText)"))
                    {
                        // Guid.ToString() writes the lowercase hyphenated form; the reads compare
                        // MessageID with nocase, so ids in either case match.
                        cmd.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                        cmd.Parameters.Add(new SQLiteParameter("@actionTypeId", historyActionID.ToString()));
                        cmd.Parameters.Add(new SQLiteParameter("@actionType", historyAction));
                        cmd.Parameters.Add(new SQLiteParameter("@occuranceTimeText", occuranceTimeText));
                        MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                        // True means the insert ran without an exception; no affected-row count is
                        // checked.
                        return true;
                    }
                }

                return false;
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so a caller sees false both for a failed insert
                // and for an empty message id.
                LogUtil.Logger.Error("MessageTransactionTable : Exception while inserting record. ErrMsg:" + e.Message);
                return false;
            }
        }
        #endregion

        #region Retrive History

        /// <summary>
        /// Get message out come history.
        /// </summary>
        /// <returns>Transaction Collection.</returns>
        public IEnumerable<TransactionItem> GetAllHistory()
        {
            try
            {
                // Reads every row with no ORDER BY, so the list follows whatever order SQLite
                // returns.
                string sqlStmt = "SELECT * FROM MessageHistory";
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStmt))
                {
                    DataTable messageHistory = MessagingDatabase.GetInstance().ExecuteQuery(cmd);
                    return this.GetTableInfo(messageHistory);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("MessageTransactionTable : Exception while retriving all history. ErrMsg:" + e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Get message history by messageId.
        /// </summary>
        /// <param name="messageId">Message Id.</param>
        /// <returns>Transaction Collection.</returns>
        public IEnumerable<TransactionItem> GetHistory(Guid messageId)
        {
            try
            {
                // Matches the message id case-insensitively; an id with no history gives an empty
                // list, not null.
                string sqlStmt = "SELECT * FROM MessageHistory WHERE MessageID COLLATE nocase = @messageId";
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStmt))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                    DataTable messageHistory = MessagingDatabase.GetInstance().ExecuteQuery(cmd);
                    return this.GetTableInfo(messageHistory);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("MessageTransactionTable : Exception while retriving history by message id. ErrMsg:" + e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Get message history by transactionType.
        /// </summary>
        /// <param name="messageId">Message Id.</param>
        /// <param name="action">Transaction Typ</param>
        /// <returns>Transaction collection.</returns>
        public IEnumerable<TransactionItem> GetHistory(Guid messageId, TransactionType action)
        {
            try
            {
                // The event type is bound as its numeric text; ActionTypeID has INT affinity, so
                // SQLite compares it as a number.
                string sqlStmt = "SELECT * FROM MessageHistory WHERE ActionTypeID COLLATE nocase = @action AND MessageID COLLATE nocase =@messageId";
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStmt))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@action", action.ToString("d")));
                    cmd.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                    DataTable messageHistory = MessagingDatabase.GetInstance().ExecuteQuery(cmd);
                    return this.GetTableInfo(messageHistory);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("MessageTransactionTable : Exception while retriving history by message id and history action. ErrMsg:" + e.Message);
                throw e;
            }
        }

        #endregion

        #region Record Transaction

        /// <summary>
        /// Record it and add to the History database.
        /// </summary>
        /// <param name="messageId">Message Id.</param>
        /// <param name="type">History Action type.</param>
        /// <returns>bool.</returns>
        public bool RecordTransaction(Guid messageId, TransactionType type)
        {
            try
            {
                // Same steps as AddRecord, except that the timestamp is taken from the clock at
                // the moment of the call instead of from a record.
                if (messageId != Guid.Empty)
                {
                    Int16 historyActionID = Convert.ToInt16(type.ToString("d"));
                    string historyAction = type.ToString("g");
                    // Local time at the call, cut to whole seconds by the format.
                    string occuranceTimeText = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

                    using (SQLiteCommand cmd = new SQLiteCommand("INSERT INTO MessageHistory (MessageID,ActionTypeID,ActionType,Occurance) values(@messageId,@actionTypeId,@actionType,@occurance)"))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                        cmd.Parameters.Add(new SQLiteParameter("@actionTypeId", historyActionID.ToString()));
                        cmd.Parameters.Add(new SQLiteParameter("@actionType", historyAction));
                        cmd.Parameters.Add(new SQLiteParameter("@occurance", occuranceTimeText));
                        MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                        return true;
                    }
                }

                return false;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("MessageTransactionTable : Exception while inserting record. ErrMsg:" + e.Message);
                return false;
            }
        }
        #endregion

        #region GetHistoryForCategory

        /// <summary>
        /// Get message history by categoryId.
        /// </summary>
        /// <param name="categoryId">CategoryId.</param>
        /// <param name="type">Transaction type.</param>
        /// <returns>Transaction collection.</returns>
        public IEnumerable<TransactionItem> GetHistoryForCategory(string categoryId, TransactionType type, string timespanStart, string timespanEnd)
        {
            try
            {
                // Joins each history row to MessageInformation on a case-insensitive MessageID
                // match, then keeps rows whose PreferenceType equals the category and whose
                // ActionType equals the type name. datetime() normalises both the stored and the
                // passed texts before comparing, BETWEEN includes both ends, and a bound that
                // datetime() cannot parse yields NULL, so no row passes.
                string sqlStmt = "SELECT * FROM MessageHistory MH JOIN MessageInformation MI on MI.MessageID = MH.MessageID COLLATE nocase WHERE PreferenceType COLLATE nocase = @categoryId AND ActionType COLLATE nocase = @transactionType AND datetime(Occurance) BETWEEN datetime(@timespanStart) AND datetime(@timespanEnd)";
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStmt))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@categoryId", categoryId));
                    // Filters on the name text ("g") here, unlike GetHistory(Guid,
                    // TransactionType), which filters on the numeric ActionTypeID.
                    cmd.Parameters.Add(new SQLiteParameter("@transactionType", type.ToString("g")));
                    cmd.Parameters.Add(new SQLiteParameter("@timespanStart", timespanStart));
                    cmd.Parameters.Add(new SQLiteParameter("@timespanEnd", timespanEnd));
                    DataTable messageHistory = MessagingDatabase.GetInstance().ExecuteQuery(cmd);
                    // GetTableInfo picks the columns it needs by name from the joined result.
                    return this.GetTableInfo(messageHistory);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("MessageTransactionTable : Exception while retriving history by category. ErrMsg:" + e.Message);
                throw e;
            }
        }

        #endregion

        /// <summary>
        /// Create the given message database table.
        /// </summary>
        /// <param name="tableName"> tableName. </param>
        /// <returns>bool.</returns>
        private bool CreateTable(string tableName)
        {
            // Checks sqlite_master first, so calling CreateTable again leaves an existing table
            // and its rows untouched.
            if (!MessagingDatabase.GetInstance().IsTableExists(tableName))
            {
                // The table name is concatenated rather than bound, since SQLite parameters cannot
                // stand for identifiers; here it comes only from the TABLENAME constant. ID is an
                // autoincrement row key that GetTableInfo does not read.
                string sqlStmt = "CREATE TABLE " + tableName
                    + "(ID Integer PRIMARY KEY AUTOINCREMENT,"
                    + "MessageID TEXT,"
                    + "ActionTypeID INT, "
                    + "ActionType VARCHAR(20), "
                    + "Occurance TEXT)";

                using (SQLiteCommand cmd = new SQLiteCommand(sqlStmt))
                {
                    MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                    LogUtil.Logger.Info("MessageTransactionTable : " + tableName + " successfully created.");
                }
            }

            return true;
        }

        /// <summary>
        /// Get output collection from datatable.
        /// </summary>
        /// <param name="messageHistory">Database Table.</param>
        /// <returns>Transaction Collection.</returns>
        private List<TransactionItem> GetTableInfo(DataTable messageHistory)
        {
            // Always returns a list, which is empty when the query matched nothing.
            List<TransactionItem> outputs = new List<TransactionItem>();

            if (messageHistory.Rows.Count > 0)
            {
                foreach (DataRow dr in messageHistory.Rows)
                {
                    // Casts the ActionTypeID cell straight to the enum, so the numeric value
                    // written by AddRecord or RecordTransaction maps back to its member.
                    TransactionType type = (TransactionType)dr["ActionTypeID"];
                    // Rebuilds the Guid from its stored text; text not in a Guid format throws
                    // FormatException into the calling read, which logs and rethrows.
                    Guid messageId = new Guid(Convert.ToString(dr["MessageID"]));
                    // Parses the stored Occurance text back into a DateTime.
                    DateTime Occurance = Convert.ToDateTime(dr["Occurance"]);
                    var item = new TransactionItem(type, messageId, Occurance);
                    outputs.Add(item);
                }
            }

            return outputs;
        }
    }
}
