using Evritra.VantageService.Utilities;
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace GenericMessagingAddin.Services.Repositories.SQLite
{
    /// <summary>
    /// Database Connection repositiory create connection to the database.
    /// </summary>
    public class MessagingDatabase
    {
        /// <summary>
        /// Gets db file name.
        /// </summary>
        private const string DBNAME = "MessagingHistory.sqlite";

        /// <summary>
        /// Lazily created single instance.
        /// </summary>
        private static readonly Lazy<MessagingDatabase> Instance = new Lazy<MessagingDatabase>(() => new MessagingDatabase());

        /// <summary>
        /// Gets the db file path.
        /// </summary>
        private readonly string _dbPath;

        /// <summary>
        /// Gets and sets a value indicating whether the return a status that returns true if the message history database already exists.
        /// </summary>
        public bool IsDbFileExists { get; set; }

        /// <summary>
        /// Gets and sets the database connection string data.
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// Gets or sets connection.
        /// </summary>
        private SQLiteConnection _connection;

        /// <summary>
        /// Initializes a new instance of the <see cref="MessagingDatabase"/> class.
        /// </summary>
        private MessagingDatabase()
        {
            this._dbPath = this.GetPathToDatabaseDir();
            // The file name here repeats DBNAME, and CreateDBfile uses that same constant to find
            // the file, so the two must stay the same.
            this.ConnectionString = "Data Source = " + Path.Combine(this._dbPath, DBNAME) + "; Version = 3;";

            // The order matters: InitializeConnection reads IsDbFileExists, and CreateDBfile is
            // the method that sets it.
            this.CreateDBfile();
            this.InitializeConnection();
        }

        /// <summary>
        /// Get and read databse table.
        /// </summary>
        /// <param name="cmd"> SQLite command. </param>
        /// <returns> Data Table.</returns>
        public DataTable ExecuteQuery(SQLiteCommand cmd)
        {
            // All calls lock on the one shared connection, so database work is handled one call at
            // a time. If _connection is null, the lock throws ArgumentNullException.
            lock (this._connection)
            {
                try
                {
                    if (this._connection.State == ConnectionState.Closed)
                    {
                        this._connection.Open();
                    }

                    cmd.Connection = this._connection;

                    DataTable returnTable = new DataTable();
                    using (var reader = cmd.ExecuteReader())
                    {
                        // The whole result is copied into a DataTable before the finally block
                        // closes the connection.
                        returnTable.Load(reader);
                        reader.Close();
                    }
                    return returnTable;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // The connection is closed after every call, so each query or command opens it
                    // again.
                    if (this._connection.State == ConnectionState.Open)
                    {
                        this._connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Insert, Update and Remcord from database.
        /// </summary>
        /// <param name="cmd"> Sqlite Command. </param>
        public void ExecuteNonQuery(SQLiteCommand cmd)
        {
            lock (this._connection)
            {
                try
                {
                    if (this._connection.State == ConnectionState.Closed)
                    {
                        this._connection.Open();
                    }

                    cmd.Connection = this._connection;
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    if (this._connection.State == ConnectionState.Open)
                    {
                        this._connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Get count from databse.
        /// </summary>
        /// <param name="cmd">Sql command.</param>
        /// <returns>row count.</returns>
        public int GetCount(SQLiteCommand cmd)
        {
            lock (this._connection)
            {
                SQLiteDataReader reader = null;
                try
                {
                    if (this._connection.State == ConnectionState.Closed)
                    {
                        this._connection.Open();
                    }

                    cmd.Connection = this._connection;
                    int count = 0;

                    reader = cmd.ExecuteReader();
                    // Only the first column of the first row is read. An empty result gives 0.
                    if (reader.Read())
                    {
                        count = reader.GetInt32(0);
                    }

                    reader.Close();
                    return count;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    if (reader != null)
                    {
                        if (!reader.IsClosed)
                        {
                            reader.Close();
                        }
                    }

                    if (this._connection.State == ConnectionState.Open)
                    {
                        this._connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the MessagingDatabase instance.
        /// </summary>
        /// <returns> MessagingDatabase instance. </returns>
        public static MessagingDatabase GetInstance()
        {
            return Instance.Value;
        }

        /// <summary>
        /// Check whether the table is exist in the database
        /// </summary>
        /// <param name="tableName">Datbase Table Name.</param>
        /// <returns>true if the table is exist else false.</returns>
        public bool IsTableExists(string tableName)
        {
            lock (this._connection)
            {
                try
                {
                    if (this._connection.State == ConnectionState.Closed)
                    {
                        this._connection.Open();
                    }

                    using (var command = new SQLiteCommand(this._connection))
                    {
                        command.CommandText = "SELECT Count(*) FROM sqlite_master WHERE type = 'table' AND name COLLATE nocase = @nameOfTable";
                        command.Parameters.Add(new SQLiteParameter("@nameOfTable", tableName));

                        // Convert.ToInt16 overflows above 32767. A table-name count can only be 0
                        // or 1, so this is never reached in practice.
                        int count = Convert.ToInt16(command.ExecuteScalar());
                        if (count > 0)
                        {
                            return true;
                        }

                        return false;
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    if (this._connection.State == ConnectionState.Open)
                    {
                        this._connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Get the Database file storage path.
        /// </summary>
        /// <returns> string value of directory path. </returns>
        private string GetPathToDatabaseDir()
        {
            // This resolves to a per-user folder under the local application data directory,
            // ending in ...\GenericMessagingAddin\db.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evritra", "Vantage", "AddinData", "GenericMessagingAddin", "db");
        }

        /// <summary>
        /// Initialize the message history database. 
        /// </summary>
        private void InitializeConnection()
        {
            // When this returns early, _connection stays null, and every later call fails when it
            // tries to lock.
            if (!this.IsDbFileExists || string.IsNullOrWhiteSpace(this.ConnectionString))
            {
                LogUtil.Logger.Warn(string.Format("MessagingDatabase : DB Connection failed. IsDBFileExists: {0}", this.IsDbFileExists));
                return;
            }

            this._connection = new SQLiteConnection(this.ConnectionString);
            LogUtil.Logger.Info("MessagingDatabase : DB Connection successfully created.");
        }

        /// <summary>
        /// Create Message History Database.
        /// </summary>
        private void CreateDBfile()
        {
            this.IsDbFileExists = false;

            if (!Directory.Exists(this._dbPath))
            {
                Directory.CreateDirectory(this._dbPath);
                LogUtil.Logger.Info("MessagingDatabase : Action history DB path has successfully created.");
            }

            if (!File.Exists(Path.Combine(this._dbPath, DBNAME)))
            {
                // CreateFile writes an empty database file, and the tables are added later by each
                // table class's CreateTable.
                SQLiteConnection.CreateFile(Path.Combine(this._dbPath, DBNAME));
                this.IsDbFileExists = true;
                LogUtil.Logger.Info("MessagingDatabase : Action history database successfully created.");
            }
            else
            {
                this.IsDbFileExists = true;
                LogUtil.Logger.Info("MessagingDatabase : Action history database already exists.");
            }
        }
    }
}
