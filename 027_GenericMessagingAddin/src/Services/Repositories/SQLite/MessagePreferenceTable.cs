/*
 * Stores an enable flag for each pair of AppID and PreferenceType in the MessagePreference SQLite
 * table, and reads the flags back as PreferenceItem objects. The single instance is built lazily
 * and keeps no state of its own. Every method builds a parameterized SQLiteCommand and runs it
 * through the shared MessagingDatabase instance. Nothing here creates the table except
 * CreateTable, so it has to run before the other calls can succeed. AddToPreference works as an
 * upsert: a lookup that ignores case decides between UPDATE and INSERT. All reads pass their
 * DataTable through GetTableInfo; writes log failures and return false, while reads and
 * CreateTable log and rethrow.
 */
using GenericMessagingAddin.Services.Repositories.Preference;
using Evritra.VantageService.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace GenericMessagingAddin.Services.Repositories.SQLite
{
    /// <summary>
    /// Message Preference table in Messaging database
    /// </summary>
    internal class MessagePreferenceTable : IMessagePreferenceAgent
    {
        private const string TABLENAME = "MessagePreference";

        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safe mode runs the factory at most once, so
        /// concurrent first calls to GetInstance get the same object, and the private constructor
        /// stops other code from making a second one.
        /// </summary>
        private static readonly Lazy<MessagePreferenceTable> Instance =
        new Lazy<MessagePreferenceTable>(() => { return new MessagePreferenceTable(); });

        //Constructor
        private MessagePreferenceTable()
        {

        }

        public static MessagePreferenceTable GetInstance()
        {
            return Instance.Value;
        }

        public bool CreateTable()
        {
            try
            {
                // Returns true only when the table was missing and has just been created; false
                // means it already existed, so repeated calls leave an existing table and its rows
                // untouched.
                return CreateTable(TABLENAME);
                
            }
            catch (Exception err)
            {
                LogUtil.Logger.Error("MessagePreferenceTable : Exception while creating table. ErrMsg:" + err.Message);
                throw err;
            }
        }

        public bool AddToPreference(PreferenceItem item)
        {

            try
            {
                // A null or empty AppID skips both the lookup and the write and yields false; Type
                // is not checked here, so any value, null included, goes on to the query.
                if (!string.IsNullOrEmpty(item.AppID))
                {
                    // The lookup and the update it triggers both ignore case.
                    if (IsPreferenceExists(item.AppID,item.Type))
                    {
                        // The bool from UpdatePreference is not read: a failure there is logged
                        // inside that method, and this method still returns true below.
                        UpdatePreference(item);
                    }
                    else
                    {
                        string type = item.Type;                        


                        // The row's ID comes from AUTOINCREMENT, and AppID and Type are stored in
                        // the case the caller gave, even though later lookups and updates ignore
                        // that case.
                        using (SQLiteCommand cmd = new SQLiteCommand("INSERT INTO MessagePreference (AppID,PreferenceType,IsEnabled) values(@appId,@prefType,@isEnabled)"))
                        {
                            cmd.Parameters.Add(new SQLiteParameter("@appId", item.AppID));
                            cmd.Parameters.Add(new SQLiteParameter("@prefType", type));
                            cmd.Parameters.Add(new SQLiteParameter("@isEnabled", item.IsEnabled));

                            MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);

                        }
                    }

                    return true;
                }

                return false;
            }
            catch (Exception excp)
            {
                LogUtil.Logger.Error("MessagePreferenceTable : Exception while inserting record. ErrMsg:" + excp.Message);
                return false;
            }
        }

        public IEnumerable<PreferenceItem> GetAllPreferences()
        {
            try
            {
                // The query has no ORDER BY, so rows come back in whatever order SQLite yields
                // them; an empty table gives an empty list rather than null.
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM MessagePreference"))
                {
                    DataTable result = MessagingDatabase.GetInstance().ExecuteQuery(cmd);
                    return this.GetTableInfo(result);
                }
            }
            catch (Exception excp)
            {
                LogUtil.Logger.Error("MessagePreferenceTable : Exception while retriving all message preferences. ErrMsg:" + excp.Message);
                throw excp;
            }
        }

        public IEnumerable<PreferenceItem> GetPreferencesByApp(string appID)
        {
            try
            {
                // SQLite's NOCASE folds only ASCII letters, so "App1" also finds rows stored as
                // "APP1" or "app1".
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM MessagePreference WHERE AppID COLLATE nocase = @appId"))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@appId", appID));
                    DataTable result = MessagingDatabase.GetInstance().ExecuteQuery(cmd);
                    return this.GetTableInfo(result);
                }
            }
            catch (Exception excp)
            {
                LogUtil.Logger.Error("MessagePreferenceTable : Exception while retriving message preferences by app id. ErrMsg:" + excp.Message);
                throw excp;
            }
        }

        public IEnumerable<PreferenceItem> GetPreferencesByType(string type)
        {
            try
            {
                // Matches PreferenceType while ignoring ASCII letter case, in the same way
                // GetPreferencesByApp matches AppID.
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM MessagePreference WHERE PreferenceType COLLATE nocase = @type"))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@type", type));
                    DataTable result = MessagingDatabase.GetInstance().ExecuteQuery(cmd);
                    return this.GetTableInfo(result);
                }
            }
            catch (Exception excp)
            {
                LogUtil.Logger.Error("MessagePreferenceTable : Exception while retriving message preferences by preference type. ErrMsg:" + excp.Message);
                throw excp;
            }
        }

        public bool RemoveFromPreferenceByApp(string appID)
        {
            try
            {
                // A null or empty appID returns false without sending any SQL.
                if (!string.IsNullOrEmpty(appID))
                {
                    // This comparison has no COLLATE nocase, unlike the lookups, so only rows
                    // whose AppID has exactly the given case are deleted, for every preference
                    // type. True is returned even when no row matched.
                    using (SQLiteCommand cmd = new SQLiteCommand("DELETE FROM MessagePreference WHERE AppID= @appId"))
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@appId", appID));
                        MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                        LogUtil.Logger.Info("MessagePreferenceTable : Successfully deleted perference by message id.");
                        return true;
                    }
                }

                return false;
            }
            catch (Exception excp)
            {
                LogUtil.Logger.Error("MessagePreferenceTable : Exception while deleting perference by app Id. ErrMsg:" + excp.Message);
                return false;
            }
        }

        public bool RemoveFromPreferenceByType(string type)
        {
            try
            {
                // There is no empty check and the comparison is case-sensitive; the DELETE runs
                // for any value and true comes back even if nothing was removed.
                using (SQLiteCommand cmd = new SQLiteCommand("DELETE FROM MessagePreference WHERE PreferenceType= @type"))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@type", type));
                    MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                    LogUtil.Logger.Info("MessagePreferenceTable : Successfully deleted perference by preference type.");
                    return true;
                }
            }
            catch (Exception excp)
            {
                LogUtil.Logger.Error("MessagePreferenceTable : Exception while deleting perference by preference type. ErrMsg:" + excp.Message);
                return false;
            }
        }

        
        /// <summary>
        /// AddToPreference relies on this to choose between UPDATE and INSERT. It has no catch of
        /// its own, so a query failure lands in the caller's handler, and a null DataTable counts
        /// as no match.
        /// </summary>
        private bool IsPreferenceExists(string appID, string type)
        {
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM MessagePreference WHERE AppID COLLATE nocase = @appId AND PreferenceType COLLATE nocase = @type"))
            {
                cmd.Parameters.Add(new SQLiteParameter("@appId", appID));
                cmd.Parameters.Add(new SQLiteParameter("@type", type));
                DataTable result = MessagingDatabase.GetInstance().ExecuteQuery(cmd);

                if (result != null && result.Rows.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }

        private bool CreateTable(string tableName)
        {
            if (!MessagingDatabase.GetInstance().IsTableExists(tableName))
            {
                // The name is joined into the SQL text, and only the TABLENAME constant is passed
                // in. AppID and PreferenceType carry no UNIQUE constraint, so duplicate pairs are
                // kept out only by the lookup in AddToPreference.
                using (SQLiteCommand cmd = new SQLiteCommand("CREATE TABLE " + tableName + "(ID Integer PRIMARY KEY AUTOINCREMENT,AppID TEXT, PreferenceType TEXT,IsEnabled INT)"))
                {
                    MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                    LogUtil.Logger.Info("MessagePreferenceTable : " + tableName + " sucessfully created.");
                    return true;
                }
            }

            return false;
        }

        private bool UpdatePreference(PreferenceItem item)
        {
            try
            {
                // Reached from AddToPreference only after an AppID check, so this second check
                // fails only if the item changed in between.
                if (!string.IsNullOrEmpty(item.AppID))
                {
                    

                    // Ignores case, like IsPreferenceExists.
                    using (SQLiteCommand cmd = new SQLiteCommand("UPDATE MessagePreference SET IsEnabled= @isEnabled WHERE AppID COLLATE nocase = @appId AND PreferenceType COLLATE nocase = @prefType"))
                    {
                        // Only IsEnabled is rewritten; every row matching the pair while ignoring
                        // case is updated, and the stored AppID and type keep their original case.
                        cmd.Parameters.Add(new SQLiteParameter("@isEnabled", item.IsEnabled));                        
                        cmd.Parameters.Add(new SQLiteParameter("@appId", item.AppID));
                        cmd.Parameters.Add(new SQLiteParameter("@prefType", item.Type));

                        MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);

                        LogUtil.Logger.Info("MessagePreferenceTable: Message updated successfully for application :'" + item.AppID + "' type: '" + item.Type + "' ");

                        return true;
                    }
                }

                return false;
            }
            catch (Exception excp)
            {
                LogUtil.Logger.Error("MessagePreferenceTable : Exception while updating record. ErrMsg:" + excp.Message);
                return false;
            }
        }

        /// <summary>
        /// Builds one PreferenceItem per row from AppID, PreferenceType and IsEnabled; a table with
        /// no rows gives an empty list.
        /// </summary>
        private List<PreferenceItem> GetTableInfo(DataTable messagePreferences)
        {
            List<PreferenceItem> preferenceInfos = new List<PreferenceItem>();
            if (messagePreferences.Rows.Count > 0)
            {
                foreach (DataRow dRow in messagePreferences.Rows)
                {
                    // The value is never passed to PreferenceItem.
                    int key = Convert.ToInt32(dRow["ID"]);
                    string type = Convert.ToString(dRow["PreferenceType"]);
                    string appId = Convert.ToString(dRow["AppID"]);
                    // Convert.ToInt16 throws OverflowException for stored values outside -32768 to
                    // 32767; the result is widened to int for the PreferenceItem constructor.
                    int enabled = Convert.ToInt16(dRow["IsEnabled"]);

                    PreferenceItem preferenceInfo = new PreferenceItem(appId,type,enabled);

                    preferenceInfos.Add(preferenceInfo);
                }
            }

            return preferenceInfos;
        }

        
    }
}
