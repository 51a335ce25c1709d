/*
 * Keeps schedule rows for promotional messages in the PromotionalMessageSchedule SQLite table,
 * storing when each was requested, when it is due and a session id text. AddToSchedule updates a
 * message's row when IsScheduleExists finds one and inserts a new row otherwise. Reads return
 * PromotionalMessageScheduledItem lists built by GetTableInfo, and rows can be removed either by
 * message id or by their integer ID key. Every statement goes through the shared MessagingDatabase
 * singleton, and CreateTable has to have run before the other methods find the table.
 */
using GenericMessagingAddin.Services.Repositories.Schedule;
using Evritra.VantageService.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;

namespace GenericMessagingAddin.Services.Repositories.SQLite
{
    /// <summary>
    /// The no requested promotional message schedule table.
    /// </summary>
    public class NoRequestedMessageScheduleTable : INoRequestedMessageScheduleAgent
    {
        /// <summary>
        /// Schedule database table name.
        /// </summary>
        private const string TABLENAME = "PromotionalMessageSchedule";

        /// <summary>
        /// Lazily created single instance.
        /// </summary>
        private static readonly Lazy<NoRequestedMessageScheduleTable> Instance = new Lazy<NoRequestedMessageScheduleTable>(() => new NoRequestedMessageScheduleTable());

        /// <summary>
        /// Initializes a new instance of the <see cref="NoRequestedMessageScheduleTable"/> class.
        /// Make constructor private to make it uncreatable.
        /// </summary>
        private NoRequestedMessageScheduleTable()
        {
        }

        /// <summary>
        /// Gets the instance of MessageScheduleTable.
        /// </summary>
        /// <returns>MessageScheduleTable instance.</returns>
        public static NoRequestedMessageScheduleTable GetInstance()
        {
            // Lazy's default mode builds the instance once, even when first calls race.
            return Instance.Value;
        }

        /// <summary>
        /// Create the messages schedule handle database.
        /// </summary>
        /// <returns>bool.</returns>
        public bool CreateTable()
        {
            try
            {
                // Passes on false when the table already existed and true only when it was just
                // created.
                return this.CreateTable(TABLENAME);
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("MessageScheduleTable : Exception while creating table. ErrMsg:" + e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Add to the schedule.
        /// </summary>
        /// <param name="messageId">Message Id.</param>
        /// <param name="scheduledDateTime">Scheduled Date Time.</param>
        /// <returns>bool.</returns>
        public bool AddToSchedule(Guid messageId, DateTime scheduledDateTime, string sessionIdText)
        {
            try
            {
                // An empty Guid returns false with no database access.
                if (messageId != Guid.Empty)
                {
                    // Existence is checked with a case-insensitive MessageID match before choosing
                    // between update and insert.
                    if (this.IsScheduleExists(messageId))
                    {
                        // Its result is returned as the result of this call.
                        return this.UpdateSchedule(messageId, scheduledDateTime);
                    }
                    else
                    {
                        // Four fractional-second digits are kept by truncation, e.g.
                        // 10:15:30.1234567 becomes "10:15:30.1234". Requested is always the local
                        // time of this call, whatever scheduledDateTime holds.
                        string requestedTimeText = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.ffff", CultureInfo.InvariantCulture);
                        string scheduledTimeText = scheduledDateTime.ToString("yyyy-MM-ddTHH:mm:ss.ffff", CultureInfo.InvariantCulture);

                        using (SQLiteCommand cmd = new SQLiteCommand("INSERT INTO PromotionalMessageSchedule (MessageID,Requested,Scheduled,SessionId) values(@messageId,@requestedTimeText,@scheduledTimeText,@SessionIdText)"))
                        {
                            cmd.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                            cmd.Parameters.Add(new SQLiteParameter("@requestedTimeText", requestedTimeText));
                            cmd.Parameters.Add(new SQLiteParameter("@scheduledTimeText", scheduledTimeText));
                            // The session id is written only on insert; UpdateSchedule leaves the
                            // stored value as it was.
                            cmd.Parameters.Add(new SQLiteParameter("@SessionIdText", sessionIdText));
                            MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception e)
            {
                // Any exception from the existence check or the insert is logged and turned into
                // false.
                LogUtil.Logger.Error("MessageScheduleTable : Exception while inserting record. ErrMsg:" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Remove the Schedule from database.
        /// </summary>
        /// <param name="messageId">Message Id</param>
        /// <returns></returns>
        public bool RemoveFromSchedule(Guid messageId)
        {
            // Deletes only after a case-insensitive existence check; a missing schedule returns
            // false without running the DELETE. Exceptions here are not caught and reach the
            // caller.
            if (messageId != Guid.Empty && this.IsScheduleExists(messageId))
            {
                // This DELETE compares MessageID with SQLite's default case-sensitive collation,
                // so it matches the lowercase text that Guid.ToString() wrote on insert.
                using (SQLiteCommand cmd = new SQLiteCommand("DELETE FROM PromotionalMessageSchedule WHERE MessageID= @messageId"))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                    MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                    return true;
                }
            }

            return false;
        }

        public bool RemoveFromSchedule(int key)
        {
            // Removes by the autoincrement ID that GetTableInfo hands out as the item's schedule
            // id; TABLENAME is interpolated because identifiers cannot be bound as parameters.
            using (SQLiteCommand cmd = new SQLiteCommand($"DELETE FROM {TABLENAME} WHERE ID=@schedKey"))
            {
                cmd.Parameters.Add(new SQLiteParameter("@schedKey", key.ToString()));
                MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                // Returns true whenever the DELETE runs without an exception, even when no row had
                // that ID.
                return true;
            }
        }

        /// <summary>
        /// Get messages from schedule.
        /// </summary>
        /// <returns>Collection of PromotionalMessageScheduledItem.</returns>
        public IEnumerable<PromotionalMessageScheduledItem> GetAllScheduled()
        {
            try
            {
                // Orders by the Scheduled text; the zero-padded date pattern makes text order
                // match time order, so the earliest due item comes first.
                string sqlStmt = "SELECT * FROM PromotionalMessageSchedule order by Scheduled";
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStmt))
                {
                    // The whole result is loaded into memory and the connection is closed before
                    // the rows are mapped.
                    DataTable messageHistory = MessagingDatabase.GetInstance().ExecuteQuery(cmd);
                    return this.GetTableInfo(messageHistory);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("MessageScheduleTable : Exception while retriving all history. ErrMsg:" + e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Get message from database by messageId.
        /// </summary>
        /// <param name="messageId">Message Id.</param>
        /// <returns>PromotionalMessageScheduledItem.</returns>
        public IEnumerable<PromotionalMessageScheduledItem> GetSchedule(Guid messageId)
        {
            try
            {
                // Returns a list rather than a single item; it is empty when nothing is scheduled
                // for the id.
                string sqlStmt = "SELECT * FROM PromotionalMessageSchedule WHERE MessageID COLLATE nocase = @messageId";
                using (SQLiteCommand cmd = new SQLiteCommand(sqlStmt))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                    DataTable messageHistory = MessagingDatabase.GetInstance().ExecuteQuery(cmd);
                    return this.GetTableInfo(messageHistory);
                }
            }
            catch (Exception e)
            {
                LogUtil.Logger.Error("MessageScheduleTable : Exception while retriving history by message id. ErrMsg:" + e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Create the given message database table.
        /// </summary>
        /// <param name="tableName"> tableName. </param>
        /// <returns>bool.</returns>
        private bool CreateTable(string tableName)
        {
            // Returns false without changes when the table already exists.
            if (!MessagingDatabase.GetInstance().IsTableExists(tableName))
            {
                // ID is an INTEGER PRIMARY KEY, so it aliases the rowid and is the key used by
                // RemoveFromSchedule(int); every other column is stored as text.
                string sqlStmt = "CREATE TABLE " + tableName
                    + "(ID Integer PRIMARY KEY AUTOINCREMENT,"
                    + "MessageID TEXT,"
                    + "Requested TEXT, "
                    + "Scheduled TEXT, "
                    + "SessionId TEXT)";

                using (SQLiteCommand cmd = new SQLiteCommand(sqlStmt))
                {
                    MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                    LogUtil.Logger.Info("MessageScheduleTable : " + tableName + " sucessfully created.");
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        ///  Message all ready exists in the schedule database.
        /// </summary>
        /// <param name="messageId">Message Id.</param>
        /// <returns>bool.</returns>
        private bool IsScheduleExists(Guid messageId)
        {
            // Loads the matching rows only to test whether there is at least one.
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM PromotionalMessageSchedule WHERE MessageID COLLATE nocase = @messageId"))
            {
                cmd.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                DataTable messageHistory = MessagingDatabase.GetInstance().ExecuteQuery(cmd);

                if (messageHistory != null && messageHistory.Rows.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Update schedule to database.
        /// </summary>
        /// <param name="messageId">server message Id.</param>
        /// <param name="scheduledDateTime">Scheduled Date Time to publish.</param>
        /// <returns>bool.</returns>
        private bool UpdateSchedule(Guid messageId, DateTime scheduledDateTime)
        {
            try
            {
                // Only Requested and Scheduled change; MessageID and SessionId keep their stored
                // values.
                using (SQLiteCommand cmd = new SQLiteCommand("UPDATE PromotionalMessageSchedule SET Requested=@requestedTimeText,Scheduled=@scheduledTimeText WHERE MessageID= @messageId"))
                {
                    // These texts stop at whole seconds, unlike the insert path, so an updated
                    // row's times carry no fractional part.
                    string requestedTimeText = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                    string scheduledTimeText = scheduledDateTime.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                    cmd.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                    cmd.Parameters.Add(new SQLiteParameter("@requestedTimeText", requestedTimeText));
                    cmd.Parameters.Add(new SQLiteParameter("@scheduledTimeText", scheduledTimeText));
                    MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                    // Logs the new due time as the text that was stored.
                    LogUtil.Logger.Info($"MessageScheduleTable: Schedule for message {messageId} has been successfully updated to time: '{scheduledTimeText}'");
                    return true;
                }
            }
            catch (Exception e)
            {
                // Errors are logged and reported as false, which AddToSchedule passes straight
                // back to its caller.
                LogUtil.Logger.Error($"MessageScheduleTable : Exception while updating message {messageId} schedule. ErrMsg:{e.Message}");
                return false;
            }
        }

        /// <summary>
        /// Get output collection from datatable.
        /// </summary>
        /// <param name="messageSchedule">Table from database.</param>
        /// <returns>Collection to return.</returns>
        private List<PromotionalMessageScheduledItem> GetTableInfo(DataTable messageSchedule)
        {
            List<PromotionalMessageScheduledItem> outputs = new List<PromotionalMessageScheduledItem>();

            // Always returns a list, which is empty when there are no rows.
            if (messageSchedule.Rows.Count > 0)
            {
                foreach (DataRow dr in messageSchedule.Rows)
                {
                    // The ID is read as a 32-bit integer to match the key type.
                    int scheduleId = Convert.ToInt32(dr["ID"]);
                    Guid messageId = new Guid(Convert.ToString(dr["MessageID"]));
                    // Parses the stored time texts back into DateTime values.
                    DateTime requestedTime = Convert.ToDateTime(dr["Requested"]);
                    DateTime scheduledTime = Convert.ToDateTime(dr["Scheduled"]);
                    // SessionId comes back as stored, or as an empty string if the cell is DBNull.
                    string sessionId = Convert.ToString(dr["SessionId"]);
                    var item = new PromotionalMessageScheduledItem(scheduleId, messageId, requestedTime, scheduledTime, sessionId);
                    outputs.Add(item);
                }
            }

            return outputs;
        }
    }
}
