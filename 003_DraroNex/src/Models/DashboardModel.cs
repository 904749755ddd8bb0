/*
 * Searches a SQL Server instance for user tables whose column names match the active profile's
 * search patterns, and reports them to a dashboard. PopulateDatabases and PopulateTables list the
 * online user databases and their tables. PopulateDatabaseTableSummary runs one size-and-match
 * query per chosen table and passes the rows through a callback in batches of ten. For each table
 * it also starts a background task that loads the matching columns into a static cache, keyed by
 * the Guid stored on that table's summary rows. PopulateColumnDetails waits for those tasks and
 * filters the cached columns for one row. ClearCache empties the cache, and DashboardExportReport
 * raises an event with the columns to export.
 */
using DraroNex.Exceptions;
using DraroNex.Helper;
using DraroNex.Interfaces.Models;
using DraroNex.ViewModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace DraroNex.Models
{
    /// <summary>
    /// The column cache and its lock are static and shared by all instances, while _waitList
    /// belongs to each instance, so PopulateColumnDetails waits only on tasks that the same
    /// instance started.
    /// </summary>
    public class DashboardModel : IDashboardModel
    {
        #region Privates

        /// <summary>
        /// Number of summary rows collected before they are handed to the in-progress callback; a
        /// final, smaller batch is handed over after the table loop.
        /// </summary>
        private const int bufferSize = 10;

        #endregion Privates

        #region Events

        /// <summary>
        /// Raised by DashboardExportReport with an ExportReportModel holding the columns to export.
        /// </summary>
        public event DashboardDataEventHandler OnDashboardExportReport;

        #endregion Events

        #region Privates

        private TracerX.Logger _log;
        /// <summary>
        /// Read once per table by PopulateDatabaseTableSummary, so a cancel set while a table's
        /// query runs takes effect before the next table; it is reset to false once honoured.
        /// </summary>
        private bool _cancelOperation;

        /// <summary>
        /// Maps each table's record identifier to the columns found for it; filled by
        /// GetColumnDetails tasks, read by PopulateColumnDetails, and cleared by ClearCache.
        /// </summary>
        private static readonly Dictionary<Guid, List<ColumnDetails>> _columnDetailsCache = new Dictionary<Guid, List<ColumnDetails>>();

        /// <summary>
        /// One task per searched table; PopulateColumnDetails waits on all of them before it reads
        /// the cache.
        /// </summary>
        private readonly List<Task> _waitList;

        #endregion Privates

        #region C-Tor

        public DashboardModel()
        {
            _waitList = new List<Task>();
            // The "as" cast leaves _log null if the container returns something other than a
            // TracerX.Logger.
            _log = MelretroAppContainer.ResolveInstance(typeof(TracerX.Logger)) as TracerX.Logger;
        }

        #endregion C-Tor

        #region Methods

        /// <summary>
        /// Rebuilds the string from the container's HostInformation on every call, so changed
        /// connection parameters apply to the next connection opened. A SQL login is added only
        /// when a user name is set, and integrated security follows AuthType.
        /// </summary>
        private string ConnectionString()
        {
            HostInformation hostInfo = MelretroAppContainer.ResolveInstance(typeof(HostInformation)) as HostInformation;
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder();

            sb.DataSource = hostInfo.ConnectionParameters.ServerName;
            if (!string.IsNullOrEmpty(hostInfo.ConnectionParameters.UserName))
            {
                sb.UserID = hostInfo.ConnectionParameters.UserName;
                sb.Password = hostInfo.ConnectionParameters.Password.ConvertToUnsecureString();
            }

            if (hostInfo.ConnectionParameters.AuthType == AuthenticationType.Windows)
            {
                sb.IntegratedSecurity = true;
            }
            else
            {
                sb.IntegratedSecurity = false;
            }
            // With pooling off, every Open in this class creates a new physical connection and
            // every Close ends it.
            sb.Pooling = false;
            return sb.ToString();
        }

        /// <summary>
        /// Populates the databases.
        /// </summary>
        /// <returns></returns>
        public List<string> PopulateDatabases()
        {
            // Returns the online databases, without the four system databases, sorted with the
            // default string comparer; any failure is rethrown as a DatabaseException carrying the
            // original message.
            List<string> databases = new List<string>();
            try
            {
                using (SqlConnection connection = new SqlConnection(ConnectionString()))
                {
                    // The status filter leaves out databases that are offline, restoring or in any
                    // other non-ONLINE state.
                    string commandText = string.Format("SELECT name FROM master.dbo.sysdatabases WHERE DATABASEPROPERTYEX(name, 'Status') = 'ONLINE'");

                    using (SqlCommand cmd = new SqlCommand(commandText, connection))
                    {
                        connection.Open();

                        using (IDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                databases.Add(reader[0].ToString());
                            }
                        }
                        connection.Close();
                    }
                }
                // Exact, case-sensitive matches only, so a database named "Master" would stay in
                // the list.
                databases.RemoveAll(x => x == "master" || x == "msdb" || x == "tempdb" || x == "model");
                databases = databases.OrderBy(x => x).ToList();
            }
            catch (Exception ex)
            {
                // Thrown, so the caller's error handler shows why no database list came back.
                throw new DatabaseException("Failed to get database list. More details - " + ex.Message);
            }

            return databases;
        }

        /// <summary>
        /// Populates the tables.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <returns></returns>
        public List<string> PopulateTables(string databaseName)
        {
            List<string> tableList = new List<string>();
            try
            {
                // A database name cannot be passed as a parameter to USE, so it is bracket-quoted
                // with each "]" doubled, e.g. a]b becomes [a]]b].
                if (databaseName.Contains(']'))
                {
                    databaseName = databaseName.Replace("]", "]]");
                }
                databaseName = string.Format("[{0}]", databaseName);
                using (SqlConnection connection = new SqlConnection(ConnectionString()))
                {
                    // Type 'U' selects user tables, each returned as "schema.table", which is the
                    // form the summary query later compares against @tableName.
                    string commandText = string.Format("USE {0}; SELECT SCHEMA_NAME(schema_id) + '.' + name FROM sys.objects where type = 'U'", databaseName);

                    using (SqlCommand cmd = new SqlCommand(commandText, connection))
                    {
                        connection.Open();

                        using (IDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                tableList.Add(reader[0].ToString());
                            }
                        }
                        connection.Close();
                    }
                }
                tableList = tableList.OrderBy(x => x).ToList();
            }
            catch (Exception ex)
            {
                new DatabaseException("Failed to get table list for database" + databaseName + ". More details - " + ex.Message);
            }
            return tableList;
        }

        /// <summary>
        /// Callbacks run on the calling thread, and executionInProgress receives the same list
        /// instance that is cleared right after each call, so a callback must copy any rows it
        /// keeps. executionCompleted is called once at the end, and an exception skips both
        /// callbacks.
        /// </summary>
        public void PopulateDatabaseTableSummary(string databaseName, List<string> tables, Action<List<DatabaseTableSummary>> executionInProgress, Action<bool> executionCompleted)
        {
            List<DatabaseTableSummary> databaseTableSummary = new List<DatabaseTableSummary>();
            bool completed = true;

            List<string> columnNames = new List<string>();
            // Each profile Definition is a comma-separated list of LIKE patterns, lowercased and
            // not trimmed, e.g. "ssn,%card%" gives "ssn" and "%card%".
            List<SearchStringSetting> searchStrings = MelretroProfileOperations.GetActiveProfileSearchStrings();
            SqlConnection connection = new SqlConnection(ConnectionString());
            try
            {
                SqlCommand command = new SqlCommand();
                StringBuilder sb = new StringBuilder();
                // Same bracket quoting as PopulateTables; the quoted name is also passed on to
                // GetRowCount and GetColumnDetails, which put it into their own USE statements.
                if (databaseName.Contains(']'))
                {
                    databaseName = databaseName.Replace("]", "]]");
                }
                databaseName = string.Format("[{0}]", databaseName);
                // Used space is pages times 8 KB over 1024, e.g. 256 used pages gives 2.00 MB.
                // Each matched column repeats the table's allocation rows in the join, so the sum
                // is divided by the matched column count. MatchedColumns counts distinct column names.
                string query = string.Format(@"USE {0}; SELECT db_name() as DatabaseName,  
                        SCHEMA_NAME(t.schema_id)+'.'+t.name AS SchemaTable, 
                        (SUM(a.used_pages) * 8.0 ) / 1024.0 / COUNT(DISTINCT c.Name) AS UsedDataSpaceMB, 
                        COUNT(DISTINCT c.Name) AS MatchedColumns
                        FROM sys.tables AS t
                        INNER JOIN sys.columns c ON t.OBJECT_ID = c.OBJECT_ID
                        INNER JOIN sys.indexes i ON t.OBJECT_ID = i.object_id  
                        INNER JOIN sys.partitions p ON i.object_id = p.OBJECT_ID AND i.index_id = p.index_id  
                        INNER JOIN sys.allocation_units a ON p.partition_id = a.container_id", 
                        databaseName);
                

                sb.Append(query);
                sb.Append("\n");

                foreach (SearchStringSetting searchString in searchStrings)
                {
                    List<string> searchItems = searchString.Definition.ToLower().Split(',').ToList();
                    columnNames.AddRange(searchItems);
                }

                // With no patterns nothing can match, and " WHERE (1 = 0" opens the clause that the
                // text appended next closes with ")".
                if (columnNames.Count > 0)
                {
                    // Each pattern gets its own parameter and the parameters are joined with OR,
                    // e.g. two patterns give " WHERE ( c.name LIKE @searchitem0 … or  c.name LIKE
                    // @searchitem1 …". These parameters are added once and reused for every table.
                    int ctr = 0;
                    foreach (string name in columnNames)
                    {
                        sb.Append(ctr == 0 ? " WHERE (" : " or ");
                        string searchItem = "@searchitem" + ctr;
                        sb.AppendFormat(" c.name LIKE {0} COLLATE Latin1_General_CI_AS ", searchItem);
                        command.Parameters.AddWithValue(searchItem, name.ToLower());
                        ctr++;
                    }
                }
                else
                {
                    sb.Append(" WHERE (1 = 0");
                }
                // index_id <= 1 keeps only the heap or clustered index, so each table's data pages
                // are counted once per matched column rather than once per index.
                sb.Append(@") AND
                        SCHEMA_NAME(t.schema_id)+'.'+t.name = @tableName AND
                        t.type_desc = 'USER_TABLE' AND 
                        i.index_id <= 1  --- Heap\ CLUSTERED
                        GROUP BY SCHEMA_NAME(t.schema_id)+'.'+t.name
                        ORDER BY DatabaseName, SchemaTable");

                // The same command is reused for every table; only @tableName and the connection
                // are set again.
                foreach (string tableName in tables)
                {
                    if (CancelOperation)
                    {
                        CancelOperation = false;
                        completed = false;
                        break;
                    }

                    // The previous table's value is removed first, because adding a second
                    // parameter with the same name would fail.
                    if (command.Parameters.Contains("@tableName"))
                        command.Parameters.RemoveAt("@tableName");
                    command.Parameters.AddWithValue("@tableName", tableName);
                    command.CommandText = sb.ToString();
                    command.Connection = connection;
                    using (SqlCommand cmd = command)
                    {
                        // The one SqlConnection is opened and closed again for each table.
                        connection.Open();

                        // A new identifier per table ties that table's summary rows to the cache
                        // entry that its background task fills.
                        Guid identifier = Guid.NewGuid();

                        using (SqlDataReader reader = command.ExecuteReader())
                        {
                            if (reader.HasRows)
                            {
                                while(reader.Read())
                                {
                                    // RowCount is looked up on a separate connection for each row
                                    // while this reader is still open.
                                    databaseTableSummary.Add(new DatabaseTableSummary
                                    {
                                        DatabaseName = Convert.ToString(reader.GetValue(0)),
                                        SchemaTableName = Convert.ToString(reader.GetValue(1)),
                                        Size = Convert.ToDouble(reader.GetValue(2)),
                                        ColumnsIdentified = Convert.ToInt32(reader.GetValue(3)),
                                        RowCount = GetRowCount(databaseName, tableName),
                                        RecordIdentifier = identifier
                                    });
                                    if (databaseTableSummary.Count == bufferSize)
                                    {
                                        executionInProgress(databaseTableSummary);
                                        databaseTableSummary.Clear();
                                    }
                                }
                            }

                        }
                        connection.Close();
                        // The task captures the quoted database name, this iteration's table name
                        // and the identifier; it is not awaited here but collected in _waitList
                        // for PopulateColumnDetails.
                        _waitList.Add(Task.Factory.StartNew(() => GetColumnDetails(databaseName, tableName, identifier)));
                    }
                }
                // Only the last command text is logged, with parameter names rather than their
                // values.
                _log.Info("Query used to Perform Search : {0}", command.CommandText);
            }
            catch (Exception ex)
            {
                // A failed search closes its connection and throws, so the caller can tell it from
                // an empty one.
                _log.Error(ex.Message);
                connection.Close();
                throw;
            }

            // Remaining rows, or an empty list, are delivered before completion is reported.
            if (databaseTableSummary.Count < bufferSize)
            {
                executionInProgress(databaseTableSummary);
                databaseTableSummary.Clear();
            }

            // Completion is reported as false when the search was cancelled.
            executionCompleted(completed);

        }

        /// <summary>
        /// Clears the cache and the task list together under the shared lock; when the cache is
        /// already empty, nothing is changed.
        /// </summary>
        public void ClearCache()
        {
            lock (_lock)
            {
                if (_columnDetailsCache != null && _columnDetailsCache.Count > 0)
                {
                    _columnDetailsCache.Clear();
                    _waitList.Clear();
                }
            }
        }

        /// <summary>
        /// Sums row_count over the partitions of the heap (index 0) or the clustered index (index
        /// 1); databaseName must already be bracket-quoted. If OBJECT_ID finds no table, the sum is
        /// NULL and converting DBNull throws; that error, like a total above Int32.MaxValue, is
        /// logged and 0 is returned.
        /// </summary>
        private int GetRowCount(string databaseName, string schemaTable)
        {
            int returnvalue = 0;
            try
            {
                SqlConnection connection = new SqlConnection(ConnectionString());
                string commandText = string.Format(@"USE {0}; SELECT SUM(row_count)
                                            FROM sys.dm_db_partition_stats
                                            WHERE object_id=OBJECT_ID(@schematable) AND 
                                            (index_id=0 or index_id=1)", databaseName);

                using (connection)
                using (SqlCommand cmd = new SqlCommand(commandText, connection))
                {
                    connection.Open();
                    cmd.Parameters.Add("@schematable", SqlDbType.VarChar);
                    cmd.Parameters["@schematable"].Value = schemaTable;
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                returnvalue = Convert.ToInt32(reader.GetValue(0));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message);
            }
            return returnvalue;
        }

        /// <summary>
        /// Returns the cached columns for one record identifier that match the profile patterns,
        /// one entry per column name and sorted by name. It returns an empty list when the
        /// background tasks have not all finished within 20 seconds, when no entry exists, or when
        /// an error is logged.
        /// </summary>
        public List<ColumnDetails> PopulateColumnDetails(Guid guid)
        {
            List<string> columnNames = new List<string>();
            List<ColumnDetails> columnDetailsByRecordIdentifier = null;
            List<ColumnDetails> columnDetails = new List<ColumnDetails>();

            try
            {
                List<SearchStringSetting> searchStrings = MelretroProfileOperations.GetActiveProfileSearchStrings();

                foreach (SearchStringSetting searchString in searchStrings)
                {
                    List<string> searchItems = searchString.Definition.ToLower().Split(',').ToList();
                    columnNames.AddRange(searchItems);
                }

                // WaitAll with a timeout returns false once 20000 ms pass, and then the cache is
                // not read at all.
                if (Task.WaitAll(_waitList.ToArray(), 20000))
                {
                    _columnDetailsCache.TryGetValue(guid, out columnDetailsByRecordIdentifier);
                }
                string tempsearchPattern;
                if (columnDetailsByRecordIdentifier != null)
                {
                    foreach (string searchItem in columnNames)
                    {
                        tempsearchPattern = searchItem;
                        // A pattern whose only non-% character is "_" loses the underscore, e.g.
                        // "%_%" leaves "_" after removing %, so it becomes "%%" and then the regex
                        // "^.*?.*?$", which matches any name; "a_b" stays unchanged.
                        if (searchItem.Contains("_"))
                        {
                            var temp = searchItem.Replace("%", string.Empty);
                            tempsearchPattern = temp.Length == 1 ? searchItem.Replace("_", string.Empty) : searchItem;
                        }

                        // LIKE is translated to an anchored regex: % becomes ".*?" and _ any one
                        // character, e.g. "cust%" becomes "^cust.*?$". Other regex characters in the
                        // pattern are not escaped.
                        var searchPattern = string.Format("^{0}$", tempsearchPattern.Replace("%", ".*?").Replace("_", "."));
                        // Patterns are already lowercase, and column names are lowercased before
                        // matching.
                        if (columnDetailsByRecordIdentifier.Any(x => System.Text.RegularExpressions.Regex.IsMatch(x.MatchedColumns.ToLower(), searchPattern)))
                        {
                            var filterList = columnDetailsByRecordIdentifier.Where(x => System.Text.RegularExpressions.Regex.IsMatch(x.MatchedColumns.ToLower(), searchPattern)).ToList().DeepClone();
                            for (int ctr = 0; ctr < filterList.Count(); ctr++)
                            {
                                columnDetails.Add(filterList[ctr]);

                                // The first pattern that matches a column is recorded in
                                // StringMatched when the column has none yet.
                                if (string.IsNullOrEmpty(filterList[ctr].StringMatched))
                                {
                                    filterList[ctr].StringMatched = searchItem;
                                }
                            }
                        }
                    }
                    // Keeps the first entry per column name, i.e. the one from the earliest
                    // matching pattern, then sorts by name.
                    columnDetails = columnDetails.GroupBy(m => m.MatchedColumns).Select(grp => grp.First()).OrderBy(x => x.MatchedColumns).ToList();
                }
            }
            catch  (Exception ex)
            {
                // Errors are logged and whatever was collected so far is returned.
                _log.Error(ex.Message);
            }
            return columnDetails;
        }

        // Static like the cache it guards, so every instance takes the same lock.
        private static readonly object _lock = new object();

        public bool CancelOperation { get => _cancelOperation; set => _cancelOperation = value; }

        /// <summary>
        /// dashboards the export report.
        /// </summary>
        /// <param name="columnDetails">The column details.</param>
        public void DashboardExportReport(List<ColumnDetails> columnDetails)
        {
            // Raised only when someone is subscribed and there is at least one column; the export
            // model keeps its default CSV file type and gets a new ObservableCollection filled
            // from the list.
            if (OnDashboardExportReport != null && columnDetails != null && columnDetails.Count > 0)
            {
                ExportReportModel exportReportModel = new ExportReportModel();
                exportReportModel.ColumnDetails = new System.Collections.ObjectModel.ObservableCollection<ColumnDetails>(columnDetails);
                OnDashboardExportReport(exportReportModel);
            }
        }

        /// <summary>
        /// Runs as a background task: it queries the distinct matching columns of one table with
        /// their type and max_length, and adds them to the cache list for guid. It returns null,
        /// and errors are only logged.
        /// </summary>
        private object GetColumnDetails(string databaseName, string tableName, Guid guid)
        {

            try
            {
                // {0} takes the bracket-quoted database name and {1} the WHERE clause that the
                // builder opens with "(", which the ") AND" after it closes.
                string query = @"USE {0}; SELECT DISTINCT db_name() as DatabaseName,  
                                        SCHEMA_NAME(t.schema_id)+'.'+t.name AS SchemaTable, 
                                        c.Name AS MatchedColumns,
                                        dt.name As DataType,
                                        c.max_length as Length
                                        FROM sys.tables AS t
                                        INNER JOIN sys.columns c ON t.OBJECT_ID = c.OBJECT_ID
                                        INNER JOIN sys.types dt ON c.system_type_id = dt.user_type_id
                                        {1}) AND
                                        SCHEMA_NAME(t.schema_id)+'.'+t.name = @tableName AND
                                        t.type_desc = 'USER_TABLE'
                                        ORDER BY DatabaseName, SchemaTable";



                SqlConnection connection = new SqlConnection(ConnectionString());
                List<string> columnNames = new List<string>();
                SqlCommand command = new SqlCommand();
                StringBuilder sb = new StringBuilder();

                // Patterns are read from the profile again when the task runs and turned into the
                // same numbered OR'd parameters as in PopulateDatabaseTableSummary.
                List<SearchStringSetting> searchStrings = MelretroProfileOperations.GetActiveProfileSearchStrings();

                foreach (SearchStringSetting searchString in searchStrings)
                {
                    List<string> searchItems = searchString.Definition.ToLower().Split(',').ToList();
                    columnNames.AddRange(searchItems);
                }

                if (columnNames.Count > 0)
                {
                    int ctr = 0;
                    foreach (string name in columnNames)
                    {
                        sb.Append(ctr == 0 ? " WHERE (" : " or ");
                        string searchItem = "@searchitem" + ctr;
                        sb.AppendFormat(" c.name LIKE {0} COLLATE Latin1_General_CI_AS ", searchItem);
                        command.Parameters.AddWithValue(searchItem, name.ToLower());
                        ctr++;
                    }
                }
                else
                {
                    sb.Append(" WHERE (1 = 0");
                }

                string commandText = string.Format(query, databaseName, sb.ToString());

                List<ColumnDetails> columnDetails;
                // The entry is created under the lock before the query runs, so a table with no
                // matching rows, or a failed query, still leaves an empty list under its
                // identifier.
                lock (_lock)
                {
                    if (_columnDetailsCache.Count == 0 || !_columnDetailsCache.TryGetValue(guid, out columnDetails))
                    {
                        columnDetails = new List<ColumnDetails>();
                        _columnDetailsCache.Add(guid, columnDetails);
                    }
                }

                if (command.Parameters.Contains("@tableName"))
                    command.Parameters.RemoveAt("@tableName");
                command.Parameters.AddWithValue("@tableName", tableName);
                command.CommandText = commandText;
                command.Connection = connection;
                using (connection)
                using (SqlCommand cmd = command)
                {
                    connection.Open();

                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            while (reader.Read())
                            {
                                var columnDetail = new ColumnDetails();
                                columnDetail.DatabaseName = Convert.ToString(reader.GetValue(0));
                                columnDetail.SchemaTableName = Convert.ToString(reader.GetValue(1));
                                columnDetail.MatchedColumns = Convert.ToString(reader.GetValue(2));
                                columnDetail.DataType = Convert.ToString(reader.GetValue(3));
                                // max_length is in bytes and is -1 for the (max) types, e.g.
                                // nvarchar(10) gives 20.
                                columnDetail.MaxLength = Convert.ToInt32(reader.GetValue(4));

                                 columnDetails.Add(columnDetail);
                            }
                        }
                    }
                    connection.Close();
                }
                return null;
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message);
            }
            
            return null;
        }

        #endregion Methods
    }
}
