/*
 * Stores a requested time and a scheduled time for each message id in the MessageSchedule SQLite
 * table, and reads the rows back as ScheduledItem objects. Like its sibling tables, it is a
 * stateless singleton built lazily. Its methods run parameterized commands through the shared
 * MessagingDatabase instance, and CreateTable has to run before the rest. Both times are written
 * as invariant-culture text in one fixed pattern and parsed back with Convert.ToDateTime.
 * AddToSchedule updates instead of inserting when IsScheduleExists finds the id. Rows can be
 * removed by message id or by the table's integer ID, and unlike the other write methods, neither
 * remove method catches exceptions.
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
    /// Message schedule table in messaging database
    /// </summary>
    internal class MessageScheduleTable : IMessageScheduleAgent
    {
        private const string TABLENAME = "MessageSchedule";

        /// <summary>
        /// Lazy&lt;T&gt; builds the instance once, on first use, even if several threads call
        /// GetInstance together.
        /// </summary>
        private static readonly Lazy<MessageScheduleTable> Instance =
            new Lazy<MessageScheduleTable>(() => { return new MessageScheduleTable(); });

        //Constructor
        private MessageScheduleTable()
        {

        }

        public static MessageScheduleTable GetInstance()
        {
            return Instance.Value;
        }

        public bool CreateTable()
        {
            try
            {
                // True only when the table was created by this call; an existing table gives false
                // and stays as it is.
                return CreateTable(TABLENAME);
            }
            catch (Exception err)
            {
                LogUtil.Logger.Error("MessageScheduleTable : Exception while creating table. ErrMsg:" + err.Message);
                throw err;
            }
        }

        /// <summary>
        /// Adds a new or updates an exising message  schedule record
        /// </summary>
        /// <param name="messageId"></param>
        /// <param name="scheduledDateTime">Scheduled date and time</param>
        /// <returns></returns>
        public bool AddToSchedule(Guid messageId, DateTime scheduledDateTime)
        {

            try
            {
                // Guid.Empty returns false at once, with no lookup and no write.
                if (messageId != Guid.Empty)
                {
                    if (IsScheduleExists(messageId))
                    {
                        // Its result is returned as the result of this call.
                        return this.UpdateSchedule(messageId, scheduledDateTime);
                    }
                    else
                    {
                        // Requested takes the local clock at call time. The pattern with
                        // InvariantCulture gives 24-hour text that does not depend on the
                        // machine's culture and drops fractional seconds, so 14:05:09.750 is
                        // written with the time part "T14:05:09".
                        string requestedTimeText = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                        // The caller's DateTime is formatted as given, with no conversion between
                        // local time and UTC, and it loses any fraction of a second.
                        string scheduledTimeText = scheduledDateTime.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

                        using (SQLiteCommand cmd = new SQLiteCommand("INSERT INTO MessageSchedule (MessageID,Requested,Scheduled) values(@messageId,@requestedTimeText,@scheduledTimeText)"))
                        {
                            cmd.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                            cmd.Parameters.Add(new SQLiteParameter("@requestedTimeText", requestedTimeText));
                            cmd.Parameters.Add(new SQLiteParameter("@scheduledTimeText", scheduledTimeText));
                            
                            MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);

                            return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception excp)
            {
                LogUtil.Logger.Error("MessageScheduleTable : Exception while inserting record. ErrMsg:" + excp.Message);
                return false;
            }
        }

        /// <summary>
        /// Removes an existing message schedule record
        /// </summary>
        /// <param name="messageId"></param>
        /// <returns></returns>
        public bool RemoveFromSchedule(Guid messageId)
        {
            // Returns false for Guid.Empty or when no row matches while ignoring case. The DELETE
            // that follows compares MessageID with exact case, and there is no catch, so database
            // errors reach the caller.
            if (messageId != Guid.Empty && IsScheduleExists(messageId))
            {
                using (SQLiteCommand cmd = new SQLiteCommand("DELETE FROM MessageSchedule WHERE MessageID= @messageId"))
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
            // Deletes by the table's own integer ID, the value GetTableInfo passes into each
            // ScheduledItem. It returns true whether or not a row matched, and exceptions are not
            // caught.
            using (SQLiteCommand cmd = new SQLiteCommand($"DELETE FROM {TABLENAME} WHERE ID=@schedKey"))
            {
                cmd.Parameters.Add(new SQLiteParameter("@schedKey", key.ToString()));
                MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);

                return true;
            }
        }

        public IEnumerable<ScheduledItem> GetAllScheduled()
        {
            try
            {
                // There is no ORDER BY, so rows are not sorted by their Scheduled time.
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM MessageSchedule"))
                {
                    DataTable result = MessagingDatabase.GetInstance().ExecuteQuery(cmd);
                    return this.GetTableInfo(result);
                }
            }
            catch (Exception excp)
            {
                LogUtil.Logger.Error("MessageScheduleTable : Exception while retriving all history. ErrMsg:" + excp.Message);
                throw excp;
            }
        }

        public IEnumerable<ScheduledItem> GetSchedule(Guid messageId)
        {
            try
            {
                // Ignores case on MessageID, so ids stored with uppercase hex still match the
                // lowercase Guid.ToString() text.
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM MessageSchedule WHERE MessageID COLLATE nocase = @messageId"))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                    DataTable result = MessagingDatabase.GetInstance().ExecuteQuery(cmd);
                    return this.GetTableInfo(result);
                }
            }
            catch (Exception excp)
            {
                LogUtil.Logger.Error("MessageScheduleTable : Exception while retriving history by message id. ErrMsg:" + excp.Message);
                throw excp;
            }
        }

        private bool CreateTable(string tableName)
        {
            if (!MessagingDatabase.GetInstance().IsTableExists(tableName))
            {
                // Both times are kept as TEXT, and MessageID has no UNIQUE constraint; one row per
                // message depends on AddToSchedule checking first.
                using (SQLiteCommand cmd = new SQLiteCommand("CREATE TABLE " + tableName + "(ID Integer PRIMARY KEY AUTOINCREMENT,MessageID TEXT,Requested TEXT, Scheduled TEXT)"))
                {
                    MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                    LogUtil.Logger.Info("MessageScheduleTable : " + tableName + " sucessfully created.");
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Used by AddToSchedule and by RemoveFromSchedule(Guid) as a gate; a null DataTable counts
        /// as no schedule.
        /// </summary>
        private bool IsScheduleExists(Guid messageId)
        {
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM MessageSchedule WHERE MessageID COLLATE nocase = @messageId"))
            {
                cmd.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                DataTable result = MessagingDatabase.GetInstance().ExecuteQuery(cmd);

                if (result != null && result.Rows.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }

        private bool UpdateSchedule(Guid messageId, DateTime scheduledDateTime)
        {
            try
            {
                // Requested is rewritten to the current time together with Scheduled, so the first
                // request time is not kept. The WHERE clause compares MessageID with exact case,
                // unlike IsScheduleExists.
                using (SQLiteCommand cmd = new SQLiteCommand("UPDATE MessageSchedule SET Requested=@requestedTimeText,Scheduled=@scheduledTimeText WHERE MessageID= @messageId"))
                {
                    string requestedTimeText = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                    string scheduledTimeText = scheduledDateTime.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);

                    cmd.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                    cmd.Parameters.Add(new SQLiteParameter("@requestedTimeText", requestedTimeText));
                    cmd.Parameters.Add(new SQLiteParameter("@scheduledTimeText", scheduledTimeText));

                    MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                    LogUtil.Logger.Info(string.Format("MessageScheduleTable: Schedule for message {0} has been successfully updated to time: '{1}'", messageId, scheduledTimeText));

                    return true;
                }
            }
            catch (Exception excp)
            {
                // The message id goes into the error text so a failed reschedule can be traced to
                // its message; the method then returns false, and AddToSchedule passes that on.
                LogUtil.Logger.Error(string.Format("MessageScheduleTable : Exception while updating message {0} schedule. ErrMsg:{1}", messageId, excp.Message));
                return false;
            }
        }

        private List<ScheduledItem> GetTableInfo(DataTable messageSchedule)
        {
            List<ScheduledItem> scheduledInfos = new List<ScheduledItem>();
            if (messageSchedule.Rows.Count > 0)
            {
                foreach (DataRow dRow in messageSchedule.Rows)
                {
                    // The ID is read as a 32-bit integer to match the key type.
                    int key = Convert.ToInt32(dRow["ID"]);
                    // new Guid(string) throws FormatException on text that is not a valid GUID,
                    // and the calling read method logs and rethrows it.
                    Guid messageGuid = new Guid((Convert.ToString(dRow["MessageID"])));
                    // Convert.ToDateTime turns the stored text back into a DateTime; since the
                    // text has no offset, the value carries no local or UTC marker, and one second
                    // is the finest unit kept.
                    DateTime requested = Convert.ToDateTime(dRow["Requested"]);
                    DateTime schedule = Convert.ToDateTime(dRow["Scheduled"]);


                    ScheduledItem scheduledInfo = new ScheduledItem(key, messageGuid, requested, schedule);

            

                    scheduledInfos.Add(scheduledInfo);
                }
            }

            return scheduledInfos;
        }
    }
}
