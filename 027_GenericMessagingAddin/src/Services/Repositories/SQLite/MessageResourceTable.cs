/*
 * Keeps key/value resources for each message id in the MessageResources SQLite table and turns the
 * rows back into ResourceItem objects. The singleton is built lazily and holds no state. Each
 * method sends a parameterized SQLiteCommand through the shared MessagingDatabase instance, and
 * CreateTable has to have run first. AddToResource is an upsert keyed on MessageId and Key:
 * IsResourceExists decides between UpdateResouce, which changes only Value, and an INSERT that
 * stores the resource type both as its number and as its name. Reads go through GetTableInfo,
 * which rebuilds the type from the number alone. Writes log failures and return false, while reads
 * and CreateTable log and rethrow.
 */
using Evritra.VantageService.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

using GenericMessagingAddin.Services.Repositories.Resources;

namespace GenericMessagingAddin.Services.Repositories.SQLite
{
    /// <summary>
    /// Message Resources table in Messaging database
    /// </summary>
    internal class MessageResourceTable
    {
        private const string TABLENAME = "MessageResources";

        /// <summary>
        /// Lazy&lt;T&gt; runs the factory once even under concurrent first access, so every caller
        /// of GetInstance shares this one object.
        /// </summary>
        private static readonly Lazy<MessageResourceTable> Instance =
            new Lazy<MessageResourceTable>(() => { return new MessageResourceTable(); });

        //Constructor
        private MessageResourceTable()
        {

        }

        public static MessageResourceTable GetInstance()
        {
            return Instance.Value;
        }

        public bool CreateTable()
        {
            try
            {
                // True means the table was just created and false means it already existed; only a
                // failing SQL call reaches the catch.
                return CreateTable(TABLENAME);
            }
            catch (Exception err)
            {
                LogUtil.Logger.Error("MessageResourceTable : Exception while creating table. ErrMsg:" + err.Message);
                throw err;
            }
        }

        public bool AddToResource(ResourceItem item)
        {

            try
            {
                // Guid.Empty is the only id rejected, and it returns false before any lookup or
                // write; Key and Value are not checked.
                if (item.MessageId != Guid.Empty)
                {
                    // MessageID is matched while ignoring case, but Key must match case exactly,
                    // so the keys "Title" and "title" end up as two separate rows.
                    if (IsResourceExists(item.MessageId, item.Key))
                    {
                        // The bool is ignored: a failed update is logged inside UpdateResouce, and
                        // true is still returned below.
                        this.UpdateResouce(item);
                    }
                    else
                    {
                        // Format "d" writes the enum's numeric value as text, so a member with
                        // value 2 gives "2", which Convert.ToInt16 parses back. A value outside
                        // the Int16 range would throw here and end in the catch.
                        int type = Convert.ToInt16(item.Type.ToString("d"));
                        // Format "g" writes the member name. This copy fills the VARCHAR(20)
                        // ResourceType column, and GetTableInfo never reads it back.
                        string strType = item.Type.ToString("g");


                        using (SQLiteCommand cmd = new SQLiteCommand("INSERT INTO MessageResources (MessageID,ResourceTypeID,ResourceType,Key,Value) values(@messageId,@resourceTypeId,@resourceType,@itemKey,@itemValue)"))
                        {
                            // Guid.ToString() writes the 36-character lowercase hyphenated form;
                            // every lookup and delete in this class passes the id in the same
                            // form.
                            cmd.Parameters.Add(new SQLiteParameter("@messageId", item.MessageId.ToString()));
                            cmd.Parameters.Add(new SQLiteParameter("@resourceTypeId", type));
                            cmd.Parameters.Add(new SQLiteParameter("@resourceType", strType));
                            cmd.Parameters.Add(new SQLiteParameter("@itemKey", item.Key));
                            cmd.Parameters.Add(new SQLiteParameter("@itemValue", item.Value));
                            
                            MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);

                        }
                    }

                    return true;
                }

                return false;
            }
            catch (Exception excp)
            {
                LogUtil.Logger.Error("MessageResourceTable : Exception while inserting record. ErrMsg:" + excp.Message);
                return false;
            }
        }

        public IEnumerable<ResourceItem> GetAllResources()
        {
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM MessageResources"))
                {
                    DataTable result = MessagingDatabase.GetInstance().ExecuteQuery(cmd);
                    return this.GetTableInfo(result);
                }
            }
            catch (Exception excp)
            {
                LogUtil.Logger.Error("MessageResourceTable : Exception while retriving all message resources. ErrMsg:" + excp.Message);
                throw excp;
            }
        }

        public IEnumerable<ResourceItem> GetResources(Guid messageId)
        {
            try
            {
                // NOCASE lets ids stored with uppercase hex digits match the lowercase text that
                // Guid.ToString() produces.
                using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM MessageResources WHERE MessageID COLLATE nocase =@messageId"))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                    DataTable result = MessagingDatabase.GetInstance().ExecuteQuery(cmd);
                    return this.GetTableInfo(result);
                }
            }
            catch (Exception excp)
            {
                LogUtil.Logger.Error("MessageResourceTable : Exception while retriving resources by message Id. ErrMsg:" + excp.Message);
                throw excp;
            }
        }

        public bool RemoveFromResource(Guid messageId)
        {
            try
            {
                // Removes every resource of the message using an exact text match, and returns
                // true even when no row existed.
                using (SQLiteCommand cmd = new SQLiteCommand("DELETE FROM MessageResources WHERE MessageID=@messageId"))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                    MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                    LogUtil.Logger.Info("MessageResourceTable : Successfully deleted resource by message id.");
                    return true;
                }
            }
            catch (Exception excp)
            {
                LogUtil.Logger.Error("MessageResourceTable : Exception while deleting resources by message Id. ErrMsg:" + excp.Message);
                return false;
            }
        }

        private bool UpdateResouce(ResourceItem item)
        {
            try
            {
                
                // Only Value changes; ResourceTypeID and ResourceType stay as first inserted, and
                // here both MessageID and Key are compared with exact case.
                using (SQLiteCommand cmd = new SQLiteCommand("UPDATE MessageResources SET Value= @itemValue WHERE MessageID= @messageId and Key= @itemKey"))
                {
                    cmd.Parameters.Add(new SQLiteParameter("@itemValue", item.Value));                    
                    cmd.Parameters.Add(new SQLiteParameter("@messageId", item.MessageId.ToString()));
                    cmd.Parameters.Add(new SQLiteParameter("@itemKey", item.Key));
                    
                    MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);

                    LogUtil.Logger.Info(string.Format("MessageResourceTable: Message resource has been successfully updated for message id :'{0}' key: '{1}' ", item.MessageId, item.Key));

                    return true;
                }
            }
            catch (Exception excp)
            {
                LogUtil.Logger.Error("MessageResourceTable : Exception while updating message resource. ErrMsg:" + excp.Message);
                return false;
            }
        }

        private List<ResourceItem> GetTableInfo(DataTable messageResources)
        {
            List<ResourceItem> messageResourcesInfos = new List<ResourceItem>();
            if (messageResources.Rows.Count > 0)
            {
                foreach (DataRow dRow in messageResources.Rows)
                {
                    // The type is rebuilt only from the numeric column by a direct cast; the
                    // stored name plays no part.
                    ResourceType type = (ResourceType)dRow["ResourceTypeID"];
                    // new Guid(string) throws FormatException when the stored text is not a valid
                    // GUID, and the calling read method then logs and rethrows it.
                    Guid resourceGuid = new Guid(Convert.ToString(dRow["MessageID"]));
                    string itemKey = Convert.ToString(dRow["Key"]);
                    string itemValue = Convert.ToString(dRow["Value"]);


                    ResourceItem resourceInfo = new ResourceItem(resourceGuid, type, itemKey, itemValue);



                    messageResourcesInfos.Add(resourceInfo);
                }
            }

            return messageResourcesInfos;
        }

        private bool CreateTable(string tableName)
        {
            if (!MessagingDatabase.GetInstance().IsTableExists(tableName))
            {
                // MessageID and Key carry no UNIQUE constraint, so one row per pair depends only
                // on AddToResource checking first.
                using (SQLiteCommand cmd = new SQLiteCommand("CREATE TABLE " + tableName + "(ID Integer PRIMARY KEY AUTOINCREMENT,MessageID TEXT,ResourceTypeID INT,ResourceType VARCHAR(20),Key TEXT,Value TEXT)"))
                {
                    MessagingDatabase.GetInstance().ExecuteNonQuery(cmd);
                    LogUtil.Logger.Info("MessageResourceTable : " + tableName + " sucessfully created.");
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Called only from AddToResource, whose try/catch handles any query failure here; a null
        /// DataTable counts as no match.
        /// </summary>
        private bool IsResourceExists(Guid messageId, string key)
        {
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM MessageResources WHERE MessageID COLLATE nocase = @messageId and Key= @itemKey"))
            {
                cmd.Parameters.Add(new SQLiteParameter("@messageId", messageId.ToString()));
                cmd.Parameters.Add(new SQLiteParameter("@itemKey", key));
                DataTable result = MessagingDatabase.GetInstance().ExecuteQuery(cmd);

                if (result != null && result.Rows.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }
    }
}
