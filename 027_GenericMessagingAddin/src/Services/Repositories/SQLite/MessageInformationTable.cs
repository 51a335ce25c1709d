/*
 * Stores per-message, per-association information records in a SQLite table and reads them back as
 * MessageInformationItem objects, reaching the database through the MessagingDatabase singleton
 * for every query. A single lazily built instance is shared, and CreateTable is meant to run
 * before the other calls, since it either creates the table or adds the DisplayStartDate and
 * DateLastUpdated columns to an older one. Writes go through AddToInformation, which checks for an
 * existing MessageID/Association row and then updates that row or inserts a new one, so each pair
 * is kept as one row. Reads and existence checks compare both keys without regard to case, and
 * every query result is mapped to items by GetTableInfo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using Evritra.VantageService.Utilities.LogUtil;
using GenericMessagingAddin.Services.Repositories.Messages;

namespace GenericMessagingAddin.Services.Repositories.SQLite
{
    internal class MessageInformationTable : IMessageInformationAgent
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance once, even when several threads
        /// call GetInstance first; the constructor is private, so this is the only way to get an
        /// instance.
        /// </summary>
        private static readonly Lazy<MessageInformationTable> Instance =
            new Lazy<MessageInformationTable>(() => new MessageInformationTable());

        private MessageInformationTable()
        {
        }

        public static MessageInformationTable GetInstance()
        {
            return Instance.Value;
        }

        /// <summary>
        /// Used only by CreateTable; the other SQL statements spell the table name out, so renaming
        /// the table means editing each statement as well.
        /// </summary>
        private const string TABLENAME = "MessageInformation";

        /// <summary>
        /// Returns true only when this call created the table, and false when the table already
        /// existed, even if a missing column was added. Errors are logged and thrown again to the
        /// caller.
        /// </summary>
        public bool CreateTable()
        {
            try
            {
                return CreateTable(TABLENAME);
            }
            catch (Exception e)
            {
                Logger.Error("MessageInformationTable : Exception while creating table. ErrMsg:" + e.Message);
                throw e;
            }
        }

        /// <summary>
        /// Upsert keyed on the MessageId/Association pair. When the id is Guid.Empty or the
        /// association is null or empty, it returns false without touching the database. When a
        /// matching row is found it updates that row, and otherwise it inserts a new one. Any
        /// exception, including one from the existence check, is logged and turned into false.
        /// </summary>
        public bool AddToInformation(MessageInformationItem item)
        {
            try
            {
                if (item.MessageId != Guid.Empty && !string.IsNullOrEmpty(item.Association))
                {
                    if (IsMessageInformationExists(item.MessageId, item.Association))
                    {
                        // The update path writes PreferenceType, Priority and both dates, but it
                        // leaves FriendlyName as it was first stored.
                        return UpdateInformation(item);
                    }

                    Guid messageId = item.MessageId;
                    var priority = item.Priority;
                    using (var command = new SQLiteCommand("INSERT INTO MessageInformation (MessageID,Association,FriendlyName,Priority,PreferenceType,DisplayStartDate,DateLastUpdated) values(@messageId,@association,@friendlyName,@priority,@prefType,@displayStartDate,@dateLastUpdated)"))
                    {
                        // The Guid is stored as text in its default hyphenated lower-case form,
                        // which is the same form every lookup binds, so reads and writes compare
                        // the same string.
                        command.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                        command.Parameters.Add(new SQLiteParameter("@association", item.Association));
                        command.Parameters.Add(new SQLiteParameter("@friendlyName", item.FriendlyName));
                        command.Parameters.Add(new SQLiteParameter("@priority", priority));
                        command.Parameters.Add(new SQLiteParameter("@prefType", item.PreferenceType));
                        command.Parameters.Add(new SQLiteParameter("@displayStartDate", item.DisplayStartDate));
                        command.Parameters.Add(new SQLiteParameter("@dateLastUpdated", item.DateLastUpdated));
                        MessagingDatabase.GetInstance().ExecuteNonQuery(command);
                    }
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                Logger.Error("MessageInformationTable : Exception while inserting record. ErrMsg:" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads every row with no filter, and an empty table yields an empty list. Failures are
        /// logged and thrown again rather than hidden.
        /// </summary>
        public IEnumerable<MessageInformationItem> GetAllMessageInformation()
        {
            try
            {
                using (var command = new SQLiteCommand("SELECT * FROM MessageInformation"))
                {
                    DataTable dt = MessagingDatabase.GetInstance().ExecuteQuery(command);
                    return GetTableInfo(dt);
                }
            }
            catch (Exception e)
            {
                Logger.Error("MessageInformationTable : Exception while retriving all message preferences. ErrMsg:" + e.Message);
                throw e;
            }
        }

        public IEnumerable<MessageInformationItem> GetMessageInformation(Guid messageId)
        {
            try
            {
                // COLLATE nocase makes the id comparison ignore letter case, so a row whose
                // MessageID was stored in upper case still matches the lower-case text that
                // Guid.ToString produces.
                using (var command = new SQLiteCommand("SELECT * FROM MessageInformation WHERE MessageID COLLATE nocase = @messageId"))
                {
                    command.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                    DataTable dt = MessagingDatabase.GetInstance().ExecuteQuery(command);
                    return GetTableInfo(dt);
                }
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("MessageInformationTable : Exception while retriving message information MessageID:'{0}'. ErrMsg:{1}", messageId, e.Message));
                throw e;
            }
        }

        /// <summary>
        /// Both keys are compared without regard to case. The result is still returned as a
        /// sequence, which is empty when nothing matches.
        /// </summary>
        public IEnumerable<MessageInformationItem> GetMessageInformation(Guid messageId, string association)
        {
            try
            {
                using (var command = new SQLiteCommand("SELECT * FROM MessageInformation WHERE Association COLLATE nocase = @association AND MessageID COLLATE nocase = @messageId"))
                {
                    command.Parameters.Add(new SQLiteParameter("@association", association));
                    command.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                    DataTable dt = MessagingDatabase.GetInstance().ExecuteQuery(command);
                    return GetTableInfo(dt);
                }
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("MessageInformationTable : Exception while retriving message information MessageID:'{0}' and application id:'{1}'. ErrMsg:{2}", messageId, association, e.Message));
                throw e;
            }
        }

        /// <summary>
        /// Returns true once the DELETE has run, whether or not a row matched. False means either
        /// the arguments failed the guard (empty id, or null or empty association) or the command
        /// threw, in which case the error was logged.
        /// </summary>
        public bool RemoveInformation(Guid messageId, string association)
        {
            try
            {
                if (messageId != Guid.Empty && !string.IsNullOrEmpty(association))
                {
                    using (var command = new SQLiteCommand("DELETE FROM MessageInformation WHERE Association= @association AND MessageID= @messageId"))
                    {
                        command.Parameters.Add(new SQLiteParameter("@association", association));
                        command.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                        MessagingDatabase.GetInstance().ExecuteNonQuery(command);
                        Logger.Info(string.Format("MessageInformationTable : Successfully deleted message information MessageID:'{0}' and application id:'{1}'.", messageId, association));
                        return true;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("MessageInformationTable : Exception while deleting message information MessageID:'{0}' and application id:'{1}'. ErrMsg:{2}", messageId, association, e.Message));
                return false;
            }
        }

        /// <summary>
        /// Creates the table when MessagingDatabase reports it missing. Otherwise it brings an
        /// existing table up to the current schema by adding DisplayStartDate and DateLastUpdated
        /// when they are absent. The name is concatenated into the SQL, and the public overload
        /// passes only the TABLENAME constant.
        /// </summary>
        private bool CreateTable(string tableName)
        {
            bool sucess;
            if (!MessagingDatabase.GetInstance().IsTableExists(tableName))
            {
                // ID is an auto-increment key that GetTableInfo never reads; Priority, the dates
                // and the other fields are stored as text and come back as strings.
                using (var command = new SQLiteCommand("CREATE TABLE " + tableName + "(ID Integer PRIMARY KEY AUTOINCREMENT,MessageID TEXT,Association TEXT,FriendlyName TEXT,PreferenceType TEXT,Priority VARCHAR(20),DisplayStartDate TEXT,DateLastUpdated TEXT)"))
                {
                    MessagingDatabase.GetInstance().ExecuteNonQuery(command);
                }
                Logger.Info("MessageInformationTable : " + tableName + " sucessfully created.");
                sucess = true;
            }
            else
            {
                using (var command = new SQLiteCommand("SELECT COUNT(*) FROM pragma_table_info('"+ tableName + "') WHERE name='DisplayStartDate'"))
                {
                    if (MessagingDatabase.GetInstance().GetCount(command) == 0)
                    {
                        Logger.Info("MessageInformationTable : DisplayStartDate column not found.");
                        CreateDisplayStartDateColumn();
                    }
                }
                using (var command = new SQLiteCommand("SELECT COUNT(*) FROM pragma_table_info('" + tableName + "') WHERE name='DateLastUpdated'"))
                {
                    if (MessagingDatabase.GetInstance().GetCount(command) == 0)
                    {
                        Logger.Info("MessageInformationTable : DateLastUpdated column not found.");
                        CreateDateLastUpdatedColumn();
                    }
                }
                // False here is the "table already existed" result, not a failure; column
                // migration errors are logged inside the helpers and are not reported through this
                // value.
                sucess = false;
            }

            return sucess;
        }


        /// <summary>
        /// Failures are logged and swallowed, so CreateTable continues with the next column check;
        /// the DateLastUpdated helper below behaves the same way.
        /// </summary>
        private void CreateDisplayStartDateColumn()
        {
            try
            {
                using (var command = new SQLiteCommand("ALTER TABLE MessageInformation ADD COLUMN DisplayStartDate TEXT"))
                {
                    MessagingDatabase.GetInstance().ExecuteNonQuery(command);
                    Logger.Info("MessageInformationTable : Successfully add DisplayStartDate column.");
                }
            }
            catch (Exception e)
            {
                Logger.Error("MessageInformationTable : Exception while adding a new DisplayStartDate column. ErrMsg:" + e.Message);
            }
        }

        private void CreateDateLastUpdatedColumn()
        {
            try
            {
                using (var command = new SQLiteCommand("ALTER TABLE MessageInformation ADD COLUMN DateLastUpdated TEXT"))
                {
                    MessagingDatabase.GetInstance().ExecuteNonQuery(command);
                    Logger.Info("MessageInformationTable : Successfully add DateLastUpdated column.");
                }
            }
            catch (Exception e)
            {
                Logger.Error("MessageInformationTable : Exception while adding a new DateLastUpdated column. ErrMsg:" + e.Message);
            }
        }


        /// <summary>
        /// Only reached from AddToInformation after a matching row was found. It returns true once
        /// the command has run, without looking at how many rows changed, and any error is logged
        /// and turned into false.
        /// </summary>
        private bool UpdateInformation(MessageInformationItem item)
        {
            try
            {
                if (!string.IsNullOrEmpty(item.Association))
                {

                    var priority = item.Priority;
                    using (var command = new SQLiteCommand("UPDATE MessageInformation SET PreferenceType=@prefType,Priority=@priority,DisplayStartDate=@displayStartDate,DateLastUpdated=@dateLastUpdated WHERE MessageID=@messageId AND Association=@association"))
                    {
                        command.Parameters.Add(new SQLiteParameter("@prefType", item.PreferenceType));
                        command.Parameters.Add(new SQLiteParameter("@priority", priority));
                        command.Parameters.Add(new SQLiteParameter("@messageId", item.MessageId.ToString()));
                        command.Parameters.Add(new SQLiteParameter("@association", item.Association));
                        command.Parameters.Add(new SQLiteParameter("@displayStartDate", item.DisplayStartDate));
                        command.Parameters.Add(new SQLiteParameter("@dateLastUpdated", item.DateLastUpdated));

                        MessagingDatabase.GetInstance().ExecuteNonQuery(command);
                        Logger.Info("MessageInformationTable: Message updated successfully for application :'" + item.Association + "' type: '" + item.PreferenceType + "' ");
                        return true;
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                Logger.Error("MessageInformationTable : Exception while updating record. ErrMsg:" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Has no catch of its own, so a database error propagates to AddToInformation, which logs
        /// it and returns false. A null result table counts as no match.
        /// </summary>
        private bool IsMessageInformationExists(Guid messageId, string association)
        {
            using (var command = new SQLiteCommand("SELECT * FROM MessageInformation WHERE MessageID COLLATE nocase = @messageId And Association COLLATE nocase = @association"))
            {
                command.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                command.Parameters.Add(new SQLiteParameter("@association", association));
                DataTable dt = MessagingDatabase.GetInstance().ExecuteQuery(command);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Maps each row to a MessageInformationItem in row order, and an empty table gives an
        /// empty list. NULL columns become empty strings through Convert.ToString.
        /// </summary>
        private List<MessageInformationItem> GetTableInfo(DataTable messageInformation)
        {
            var foundItems = new List<MessageInformationItem>();
            if (messageInformation.Rows.Count > 0)
            {
                foreach (DataRow tableData in messageInformation.Rows)
                {
                    // MessageID must hold text that parses as a Guid. A malformed or empty value
                    // throws FormatException, which ends the whole read and reaches the caller's
                    // catch, where it is logged and thrown again.
                    Guid messageId = new Guid(Convert.ToString(tableData["MessageID"]));
                    string association = Convert.ToString(tableData["Association"]);
                    string friendlyName = Convert.ToString(tableData["FriendlyName"]);
                    string priority = Convert.ToString(tableData["Priority"]);
                    string prefType = Convert.ToString(tableData["PreferenceType"]);
                    string displayStartDate = Convert.ToString(tableData["DisplayStartDate"]);
                    string dateLastupdated = Convert.ToString(tableData["DateLastUpdated"]);
                    var item = new MessageInformationItem(messageId, association, friendlyName, priority, prefType, displayStartDate, dateLastupdated);
                    foundItems.Add(item);
                }
            }
            return foundItems;
        }
    }
}
