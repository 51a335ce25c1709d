/*
 * Stores in-app notifications as rows of one SQLite table and reads them back as
 * WebAppNotification objects. One lazily built instance creates the table on first use; when the
 * table already exists, it adds any of five columns the table lacks. CreateTable has to run before
 * the other methods, so that inserts and queries find every column. Each write or query builds a
 * parameterised SQLiteCommand and hands it to the MessagingDatabase singleton, and query rows are
 * converted through GetTableInfo or FromDataRow. Most methods log and swallow exceptions,
 * returning false, an empty list, zero or null instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using GenericMessagingAddin.Model;
using Evritra.VantageService.Utilities.LogUtil;

namespace GenericMessagingAddin.Services.Repositories.SQLite
{
    /// <summary>
    /// A table in MessagingDatabase that holds received in-app notifications 
    /// </summary>
    internal class WebAppNotificationTable
    {
        /// <summary>
        /// Only CreateTable and its column checks read this name. Every other statement spells
        /// WebAppNotification out in its SQL, so renaming the table means editing both.
        /// </summary>
        private const string TABLENAME = "WebAppNotification";

        /// <summary>
        /// Private so that the only instance is the one GetInstance returns.
        /// </summary>
        private WebAppNotificationTable()
        {
        }

        #region Singleton

        /// <summary>
        /// Holds the instance of WebAppNotificationTable class for singleton pattern
        /// </summary>
        private static readonly Lazy<WebAppNotificationTable> Instance = new Lazy<WebAppNotificationTable>(() => { return new WebAppNotificationTable(); });

        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safety mode runs the constructor at most once, even
        /// when the first calls happen at the same time. The class keeps no fields besides the
        /// constant, so all callers share it without carrying state between calls.
        /// </summary>
        public static WebAppNotificationTable GetInstance() => Instance.Value;

        #endregion Singleton

        /// <summary>
        /// Creates the WebAppNotification Table
        /// </summary>
        /// <returns></returns>
        public bool CreateTable()
        {
            // Returns true only when the table was newly created. An existing table yields false,
            // even one that has just received missing columns.
            try
            {
                return CreateTable(TABLENAME);
            }
            catch (Exception e)
            {
                Logger.Error("WebAppNotificationTable : Exception while creating table. ErrMsg:" + e.Message);
                // Unlike the other methods, this one rethrows after logging, so a failure to
                // create or inspect the table reaches the caller.
                throw e;
            }
        }

        /// <summary>
        /// Inserts new notification in to the track table
        /// </summary>
        /// <param name="notification"></param>
        /// <returns></returns>
        public bool AddNotification(WebAppNotification notification)
        {
            try
            {
                // notification.ToJson() runs before any check, so a null notification throws here
                // and ends in the catch, which returns false.
                Logger.Debug($"WebAppNotificationTable: Adding a new notification: {notification.ToJson()}");
                // An empty MessageId skips the insert and falls through to return false, without
                // logging an error.
                if (notification.MessageId != Guid.Empty)
                {
                    Guid messageId = notification.MessageId;
                    // MessageID has no unique constraint, so adding the same notification twice
                    // stores two rows. Updates and deletes then affect both rows, while single
                    // lookups read only the first; ExistsNotifications can check for a row before
                    // inserting.
                    using (var cmd = new SQLiteCommand(
                        "INSERT INTO WebAppNotification (MessageID, Title, Content, Initiative, TimeStamp, Read, Launch, Image, MessageType, Category, LastUpdateTime) " +
                        "values(@messageId,@title,@content,@initiative,@timestamp,@read,@launch,@image,@messageType,@category,@lastUpdateTime)"))
                    {
                        // Guid.ToString() gives the lowercase hyphenated form. The update,
                        // read-flag and delete statements must match this same text exactly.
                        cmd.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                        cmd.Parameters.Add(new SQLiteParameter("@title", notification.Title));
                        cmd.Parameters.Add(new SQLiteParameter("@content", notification.Content));
                        cmd.Parameters.Add(new SQLiteParameter("@initiative", notification.Initiative));
                        cmd.Parameters.Add(new SQLiteParameter("@timestamp", notification.Timestamp));
                        // Read is taken from the notification here, but UpdateNotification always
                        // writes it back as false.
                        cmd.Parameters.Add(new SQLiteParameter("@read", notification.Read));
                        cmd.Parameters.Add(new SQLiteParameter("@launch", notification.Launch));
                        cmd.Parameters.Add(new SQLiteParameter("@image", notification.Image));
                        cmd.Parameters.Add(new SQLiteParameter("@messageType", notification.MessageType));
                        cmd.Parameters.Add(new SQLiteParameter("@category", notification.Category));
                        cmd.Parameters.Add(new SQLiteParameter("@lastUpdateTime", notification.LastUpdateTime));
                        // The affected-row count is not inspected, so reaching the next line
                        // counts as success.
                        MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("WebAppNotificationTable : Exception while inserting record. ErrMsg:" + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Updates existing notification record in the track table
        /// </summary>
        /// <param name="notification"></param>
        /// <returns></returns>
        public bool UpdateNotification(WebAppNotification notification)
        {
            try
            {
                Logger.Debug($"WebAppNotificationTable: Updating a notification: {notification.ToJson()}");
                if (notification.MessageId != Guid.Empty)
                {
                    Guid messageId = notification.MessageId;
                    // Every column except ID and MessageID is overwritten, so a field left null on
                    // the notification becomes NULL in the row. SQLite column names ignore case,
                    // so MessageId names the MessageID column, but the value comparison is
                    // case-sensitive.
                    using (SQLiteCommand cmd = new SQLiteCommand("UPDATE WebAppNotification SET Title=@title, " +
                         "Content=@content, Initiative=@initiative, TimeStamp=@timestamp, Read=@read, Launch=@launch, Image=@image, MessageType=@messageType, Category=@category, LastUpdateTime=@lastUpdateTime WHERE MessageId=@messageId "))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                        cmd.Parameters.Add(new SQLiteParameter("@title", notification.Title));
                        cmd.Parameters.Add(new SQLiteParameter("@content", notification.Content));
                        cmd.Parameters.Add(new SQLiteParameter("@initiative", notification.Initiative));
                        cmd.Parameters.Add(new SQLiteParameter("@timestamp", notification.Timestamp));
                        // Read is forced to false whatever notification.Read holds, so any update
                        // marks the notification unread again. SetNotificationToRead must run
                        // afterwards to mark it read.
                        cmd.Parameters.Add(new SQLiteParameter("@read", false));
                        cmd.Parameters.Add(new SQLiteParameter("@launch", notification.Launch));
                        cmd.Parameters.Add(new SQLiteParameter("@image", notification.Image));
                        cmd.Parameters.Add(new SQLiteParameter("@messageType", notification.MessageType));
                        cmd.Parameters.Add(new SQLiteParameter("@category", notification.Category));
                        cmd.Parameters.Add(new SQLiteParameter("@lastUpdateTime", notification.LastUpdateTime));
                        // The affected-row count is ignored, so the method returns true even when
                        // no row has this MessageId.
                        MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                        Logger.Info($"WebAppNotificationTable: Notification updated successfully for notification id :'{messageId}'");
                        return true;
                    }
                }

                // Reached only when MessageId is empty.
                return false;
            }
            catch (Exception e)
            {
                Logger.Error("WebAppNotificationTable : Exception while updating record. ErrMsg:" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Sets Read to true on every row whose MessageId exactly matches the lowercase id text,
        /// and leaves the other columns untouched. It returns false for an empty id or an
        /// exception, and true otherwise, even when no row matched.
        /// </summary>
        public bool SetNotificationToRead(Guid messageId)
        {
            try
            {
                Logger.Debug($"WebAppNotificationTable: Setting read status messageId: {messageId}");
                if (messageId != Guid.Empty)
                {
                    using (SQLiteCommand cmd = new SQLiteCommand("UPDATE WebAppNotification SET Read=@read WHERE MessageId=@messageId "))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                        cmd.Parameters.Add(new SQLiteParameter("@read", true));
                        MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                        Logger.Info($"WebAppNotificationTable: Notification updated successfully for message id :'{messageId}'");
                        return true;
                    }
                }

                return false;
            }
            catch (Exception e)
            {
                Logger.Error("WebAppNotificationTable : Exception while updating record. ErrMsg:" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Removes notification in the table by Id
        /// </summary>
        /// <param name="messageId"></param>
        /// <returns></returns>
        public bool DeleteNotification(Guid messageId)
        {
            try
            {
                Logger.Debug($"WebAppNotificationTable: Deleting a notification messageId: {messageId}");
                if (messageId != Guid.Empty)
                {
                    // Removes every row with this id, duplicates included. Because of
                    // AUTOINCREMENT, the ID values of deleted rows are not handed out again.
                    using (SQLiteCommand cmd = new SQLiteCommand("DELETE FROM WebAppNotification WHERE MessageId = @messageId"))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                        MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                        Logger.Info($"WebAppNotificationTable : Successfully deleted message id:'{messageId}'.");
                        return true;
                    }
                }

                return false;
            }
            catch (Exception e)
            {
                Logger.Error($"WebAppNotificationTable : Exception while deleting message id:'{messageId}'. ErrMsg:{e.Message}");
                return false;
            }
        }

        public IEnumerable<WebAppNotification> GetNotifications(bool? read = null, Constants.WebAppNotificationMessageType msgType = Constants.WebAppNotificationMessageType.All)
        {
            try
            {
                Logger.Debug($"WebAppNotificationTable: Getting notifications, read: {read}, msg type: {msgType}");
                string sqlite_sentence = string.Empty;
                switch (msgType)
                {
                    case Constants.WebAppNotificationMessageType.All:
                        {
                            // There is no ORDER BY, so which 100 rows come back, and in what
                            // order, is left to SQLite.
                            sqlite_sentence = "SELECT * FROM WebAppNotification WHERE (Read = @read or @read is null) LIMIT 100";
                            break;
                        }
                    case Constants.WebAppNotificationMessageType.OnlyText:
                        {
                            // NOT LIKE on a NULL MessageType yields NULL rather than true, so the
                            // extra 'is null' clause keeps rows that have no MessageType. Only
                            // rows whose MessageType is '2' are left out.
                            sqlite_sentence = "SELECT * FROM WebAppNotification WHERE (Read = @read or @read is null) and (MessageType not like '2' or MessageType is null) LIMIT 100";
                            break;
                        }
                    case Constants.WebAppNotificationMessageType.OnlyImage:
                        {
                            // This branch has no LIMIT. It sorts descending by LastUpdateTime, and
                            // because that column is TEXT, the order follows string comparison of
                            // the stored values.
                            sqlite_sentence = "SELECT * FROM WebAppNotification WHERE (Read = @read or @read is null) and MessageType like '2' ORDER BY LastUpdateTime DESC";
                            break;
                        }
                }

                // An enum value with no case above leaves the statement empty, and the method
                // returns an empty list without touching the database.
                if (string.IsNullOrEmpty(sqlite_sentence))
                {
                    return new List<WebAppNotification>();
                }

                using (var messageCommand = new SQLiteCommand(sqlite_sentence))
                {
                    // One named parameter serves both places @read appears in the statement, so a
                    // single binding drives the whole filter.
                    messageCommand.Parameters.Add(new SQLiteParameter("@read", read));
                    DataTable messageInformation = MessagingDatabase.GetInstance().ExecuteQuery(messageCommand);
                    return GetTableInfo(messageInformation);
                }
            }
            catch (Exception e)
            {
                Logger.Error("WebAppNotificationTable : Exception while retrieving all notifications. ErrMsg:" + e.Message);
            }

            return new List<WebAppNotification>();
        }

        /// <summary>
        /// Filters only on an exact, case-sensitive Category of 'InappPromoTile' and ignores Read
        /// and MessageType. It returns at most 100 rows in no set order.
        /// </summary>
        public IEnumerable<WebAppNotification> GetInappPromoTileNotifications()
        {
            try
            {
                Logger.Debug("WebAppNotificationTable: Getting InappPromoTile notifications");
                using (var messageCommand = new SQLiteCommand("SELECT * FROM WebAppNotification WHERE (Category = 'InappPromoTile') LIMIT 100"))
                {
                    DataTable messageInformation = MessagingDatabase.GetInstance().ExecuteQuery(messageCommand);
                    return GetTableInfo(messageInformation);
                }
            }
            catch (Exception e)
            {
                Logger.Error("WebAppNotificationTable : Exception while retrieving all notifications. ErrMsg:" + e.Message);
            }

            return new List<WebAppNotification>();
        }

        /// <summary>
        /// Counts rows with the same read filter as GetNotifications, but with no type filter and
        /// no 100-row cap. An exception also yields 0, so an error looks the same as an empty
        /// table.
        /// </summary>
        public int GetNotificationCount(bool? read = null)
        {
            try
            {
                Logger.Debug($"WebAppNotificationTable: Getting count notifications, read: {read}");
                using (var messageCommand = new SQLiteCommand("SELECT COUNT(*) FROM WebAppNotification WHERE (Read = @read or @read is null)"))
                {
                    messageCommand.Parameters.Add(new SQLiteParameter("@read", read));
                    return MessagingDatabase.GetInstance().GetCount(messageCommand);
                }
            }
            catch (Exception e)
            {
                Logger.Error("WebAppNotificationTable : Exception while retrieving all notifications count. ErrMsg:" + e.Message);
            }

            return 0;
        }

        public WebAppNotification GetSingleNotification(Guid messageId)
        {
            try
            {
                Logger.Debug($"WebAppNotificationTable: Getting single notification messageId: {messageId}");
                if (messageId != Guid.Empty)
                {
                    // COLLATE nocase makes the id comparison ignore case here, unlike the update,
                    // read-flag and delete statements.
                    using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM WebAppNotification WHERE MessageId COLLATE nocase = @messageId"))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                        DataTable dt = MessagingDatabase.GetInstance().ExecuteQuery(cmd);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            // When MessageIds are duplicated, only the first returned row is
                            // converted.
                            return WebAppNotification.FromDataRow(dt.Rows[0]);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error("WebAppNotificationTable : Exception while retrieving single notification. ErrMsg:" + e.Message);
            }

            // null covers an empty id, no matching row and any exception alike.
            return null;
        }

        /// <summary>
        /// Uses the same case-insensitive match as GetSingleNotification. It has no empty-id check
        /// and no try/catch, so a database exception reaches the caller instead of becoming false.
        /// </summary>
        public bool ExistsNotifications(Guid messageId)
        {
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM WebAppNotification WHERE MessageId COLLATE nocase = @messageId"))
            {
                cmd.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                DataTable dt = MessagingDatabase.GetInstance().ExecuteQuery(cmd);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Creates a table
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private bool CreateTable(string tableName)
        {
            // The existence check picks between a full CREATE and an in-place upgrade of an older
            // table.
            if (!MessagingDatabase.GetInstance().IsTableExists(tableName))
            {
                // The table is built with all twelve columns, so a fresh table never goes through
                // the column checks below. MessageID is plain TEXT with no index or uniqueness.
                using (SQLiteCommand cmd = new SQLiteCommand("CREATE TABLE " + tableName + "(ID Integer PRIMARY KEY AUTOINCREMENT, "
                                           + "MessageID TEXT, Title TEXT, Content TEXT, Initiative TEXT, TimeStamp TEXT, Read INTEGER, Launch TEXT, Image TEXT, MessageType TEXT, Category TEXT, LastUpdateTime TEXT)"))
                {
                    MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                    Logger.Info("WebAppNotificationTable : " + tableName + " successfully created.");
                }
                return true;
            }
            else
            {
                using (SQLiteCommand columnFoundCmd = new SQLiteCommand($"SELECT COUNT(*) FROM pragma_table_info('{tableName}') WHERE name='Launch'"))
                {
                    if (MessagingDatabase.GetInstance().GetCount(columnFoundCmd) == 0)
                    {
                        Logger.Info("WebAppNotificationTable : Launch column not found.");
                        CreateLaunchColumn();
                    }
                }
                // Each of the five checks runs on its own, so a table missing several columns gets
                // each one appended in this order: Launch, Image, MessageType, Category,
                // LastUpdateTime.
                using (SQLiteCommand columnFoundCmd = new SQLiteCommand($"SELECT COUNT(*) FROM pragma_table_info('{tableName}') WHERE name='Image'"))
                {
                    if (MessagingDatabase.GetInstance().GetCount(columnFoundCmd) == 0)
                    {
                        Logger.Info("WebAppNotificationTable : Image column not found.");
                        CreateImageColumn();
                    }
                }
                using (SQLiteCommand columnFoundCmd = new SQLiteCommand($"SELECT COUNT(*) FROM pragma_table_info('{tableName}') WHERE name='MessageType'"))
                {
                    if (MessagingDatabase.GetInstance().GetCount(columnFoundCmd) == 0)
                    {
                        Logger.Info("WebAppNotificationTable : MessageType column not found.");
                        CreateMessageTypeColumn();
                    }
                }
                using (SQLiteCommand columnFoundCmd = new SQLiteCommand($"SELECT COUNT(*) FROM pragma_table_info('{tableName}') WHERE name='Category'"))
                {
                    if (MessagingDatabase.GetInstance().GetCount(columnFoundCmd) == 0)
                    {
                        Logger.Info("WebAppNotificationTable : Category column not found.");
                        CreateCategoryColumn();
                    }
                }
                using (SQLiteCommand columnFoundCmd = new SQLiteCommand($"SELECT COUNT(*) FROM pragma_table_info('{tableName}') WHERE name='LastUpdateTime'"))
                {
                    if (MessagingDatabase.GetInstance().GetCount(columnFoundCmd) == 0)
                    {
                        Logger.Info("WebAppNotificationTable : LastUpdateTime column not found.");
                        CreateLastUpdateTimeColumn();
                    }
                }

                // false tells the caller that the table already existed, whether or not columns
                // were added.
                return false;
            }
        }

        /// <summary>
        /// Adds the column as TEXT, and existing rows read NULL in it. Errors are logged but not
        /// rethrown, so CreateTable goes on to the next check. A failed add leaves the column
        /// missing, which later makes inserts that name it fail and AddNotification return false.
        /// </summary>
        private void CreateLastUpdateTimeColumn()
        {
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand("ALTER TABLE WebAppNotification ADD COLUMN LastUpdateTime TEXT"))
                {
                    MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                    Logger.Info("WebAppNotificationTable : Successfully add LastUpdateTime column.");
                }
            }
            catch (Exception e)
            {
                Logger.Error($"WebAppNotificationTable : Exception while adding a new LastUpdateTime column. ErrMsg:{e.Message}");
            }
        }

        /// <summary>
        /// Same pattern as CreateLastUpdateTimeColumn, for the Launch column.
        /// </summary>
        private void CreateLaunchColumn()
        {
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand("ALTER TABLE WebAppNotification ADD COLUMN Launch TEXT"))
                {
                    MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                    Logger.Info("WebAppNotificationTable : Successfully add Launch column.");
                }
            }
            catch (Exception e)
            {
                Logger.Error($"WebAppNotificationTable : Exception while adding a new Launch column. ErrMsg:{e.Message}");
            }
        }

        /// <summary>
        /// Same pattern, for the Image column.
        /// </summary>
        private void CreateImageColumn()
        {
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand("ALTER TABLE WebAppNotification ADD COLUMN Image TEXT"))
                {
                    MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                    Logger.Info("WebAppNotificationTable : Successfully add Image column.");
                }
            }
            catch (Exception e)
            {
                Logger.Error($"WebAppNotificationTable : Exception while adding a new Image column. ErrMsg:{e.Message}");
            }
        }

        /// <summary>
        /// Same pattern, for the MessageType column, which GetNotifications filters on.
        /// </summary>
        private void CreateMessageTypeColumn()
        {
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand("ALTER TABLE WebAppNotification ADD COLUMN MessageType TEXT"))
                {
                    MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                    Logger.Info("WebAppNotificationTable : Successfully add MessageType column.");
                }
            }
            catch (Exception e)
            {
                Logger.Error($"WebAppNotificationTable : Exception while adding a new MessageType column. ErrMsg:{e.Message}");
            }
        }

        /// <summary>
        /// Same pattern, for the Category column, which GetInappPromoTileNotifications filters on.
        /// </summary>
        private void CreateCategoryColumn()
        {
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand("ALTER TABLE WebAppNotification ADD COLUMN Category TEXT"))
                {
                    MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                    Logger.Info("WebAppNotificationTable : Successfully add Category column.");
                }
            }
            catch (Exception e)
            {
                Logger.Error($"WebAppNotificationTable : Exception while adding a new Category column. ErrMsg:{e.Message}");
            }
        }

        /// <summary>
        /// Converts each row with WebAppNotification.FromDataRow and keeps the table's row order. A
        /// null table throws here, and both callers catch that and return an empty list instead.
        /// </summary>
        private List<WebAppNotification> GetTableInfo(DataTable messageInformation)
        {
            var result = new List<WebAppNotification>();
            if (messageInformation.Rows.Count > 0)
            {
                foreach (DataRow row in messageInformation.Rows)
                {
                    WebAppNotification message = WebAppNotification.FromDataRow(row);
                    result.Add(message);
                }
            }

            return result;
        }
    }
}
