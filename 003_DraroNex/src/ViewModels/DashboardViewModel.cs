/*
 * Drives the main search screen: connecting to a server, choosing a database and table, running a
 * column search under the active profile, showing per-table results with their column details, and
 * exporting them. Slow work runs through AsyncRelayCommand instances whose completed and error
 * callbacks update flags and show errors, while worker code sends collection changes to the UI
 * through ViewContext. The connection state is held in ConnectContent, which reads "Disconnect"
 * while connected, and most command guards test it together with IsSearchInProgress. Setting
 * DatabaseSelected, TableSelected or DatabaseTableSummarySelected starts follow-up work, so the
 * order in which these properties are assigned matters. Table names are cached per database in
 * _databaseTablesCache until a refresh or a reset clears them.
 */
using DraroNex.Helper;
using DraroNex.Interfaces.Models;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Interfaces.Views;
using DraroNex.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DraroNex.ViewModels
{
    /// <summary>
    /// Provides access to the properties and actions related to Dashboard UI in the SQL Column Search application.
    /// </summary>
    public class DashboardViewModel : ViewModelBase, IDashboardViewModel
    {
        #region Private Members

        private ICommand _launchConnectToServerCommand;
        private ICommand _launchConfigureSearchCommand;
        private ICommand _refreshDatabasesCommand;
        private ICommand _refreshTablesCommand;
        private ICommand _requestToNavigate;
        private ICommand _selectExportFormatCommand;
        private ICommand _performSearchCommand;
        IDashboardView _dashboardViewHandler;
        /// <summary>
        /// The status and button texts are compared by value elsewhere: ServerConnectionStatus
        /// equal to _connecting disables the connect command, and ConnectContent equal to
        /// _disconnect marks a live connection.
        /// </summary>
        const string _connecting = "Connecting…";
        const string _connectionFailed = "Connection failed";
        const string _connect = "Connect";
        const string _disconnect = "Disconnect";
        /// <summary>
        /// These placeholder entries sit at index 0 of Databases and Tables, and choosing one means
        /// all databases or all tables. The search code recognises them by comparing against these
        /// exact strings.
        /// </summary>
        const string SelectBlankDatabaseText = "Select a database (blank for all)";
        const string SelectBlankTableText = "Select a table (blank for all)";
        string _serverConnectionStatus;
        IConnectToServer _connectToServerHandler;
        IConfigureSearch _configureSearchHandler;
        IConnectToServerModel _connectToServerModel;
        IDashboardModel _dashboardModel;
        IDashboardView _dashboardView;
        IMelretroMessageBox _warningOnConnectionHandler;
        ISelectExportFormat _selectExportFormatHandler;
        TracerX.Logger _log;
        ConnectionInfo _hostInfo;
        string _connectContent;
        string _tooltipContent;
        /// <summary>
        /// True while the connect dialog is open and while OnEndProcess handlers run, which keeps
        /// LaunchCondition false.
        /// </summary>
        bool _isConnectInProgress;
        IConnectToServerViewModel _connectToServerViewModel;
        ObservableCollection<string> _databases;
        string _databaseSelected;
        ObservableCollection<string> _tables;
        string _tableSelected;
        /// <summary>
        /// Holds the session's list of connected server names. It starts empty in InitComponent and
        /// is replaced by the host information of each successful connection.
        /// </summary>
        HostInformation _hostInformation;
        ObservableCollection<DatabaseTableSummary> _databaseTableSummaryInfo;
        DatabaseTableSummary _databaseTableSummarySelected;
        ObservableCollection<ColumnDetails> _columnDetailsInfo;
        int _columnIdentifiedCount;
        /// <summary>
        /// Keys are upper-cased database names. Values are table names without the placeholder
        /// entry.
        /// </summary>
        Dictionary<string, List<string>> _databaseTablesCache;
        bool _isSearchInProgress = false;
        /// <summary>
        /// A new source is created for each search or export and the previous one is disposed, so
        /// each field refers to the latest operation.
        /// </summary>
        CancellationTokenSource _cancellationTokenSourceForSearch;
        CancellationTokenSource _cancellationTokenSourceForExport;
        ICommand _cancelSearchCommand;
        ICommand _cancelExportCommand;
        bool _isExportInProgress;
        bool _isDatabaseSelected;
        bool _isTableListPopulated;
        string _activeProfileName;
        Profile _activeProfile;
        bool _isDatabaseAndTableSummaryInfoEmpty;
        bool _isGetColumnDetailsInProgress;
        /// <summary>
        /// Built in LaunchSelectExportFormatUI from the server name and the current time, and
        /// offered as the export file name.
        /// </summary>
        private string ExportReportDefaultFileName = string.Empty;

        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="DashboardViewModel"/> class.
        /// </summary>
        public DashboardViewModel()
        {
            // ViewContext is taken from SynchronizationContext.Current inside InitComponent, so
            // the thread that constructs this object decides where later UI updates are sent.
            InitComponent();
        }

        #endregion

        #region Public Event Handlers

        /// <summary>
        /// Some methods skip their UI updates when this is null, while RefreshDatabases,
        /// RefreshTables, ExecuteSearch and PerformSearchInProgress use it directly.
        /// </summary>
        public SynchronizationContext ViewContext { get; set; }

        /// <summary>
        /// OnBeginProcess is raised after a successful connection, before the databases load.
        /// OnEndProcess follows from either OnUpdateComplete or OnAnyError, so each begin is
        /// matched by one end.
        /// </summary>
        public event ProcessInformer OnBeginProcess;
        public event ProcessInformer OnEndProcess;

        #endregion

        #region Public Commands

        /// <summary>
        /// Gets the launch connect to server command.
        /// </summary>
        /// <value>
        /// The launch connect to server command.
        /// </value>
        public ICommand LaunchConnectToServerCommand
        {
            get
            {
                // The command is created on first access and reused. It both opens the connect
                // dialog and disconnects, depending on ConnectContent.
                return _launchConnectToServerCommand ?? (_launchConnectToServerCommand = new RelayCommand(LaunchConnectToServerUI, LaunchCondition));
            }
        }

        /// <summary>
        /// Gets the launch configure search command.
        /// </summary>
        /// <value>
        /// The launch configure search command.
        /// </value>
        public ICommand LaunchConfigureSearchCommand
        {
            get
            {
                return _launchConfigureSearchCommand ?? (_launchConfigureSearchCommand = new RelayCommand(LaunchConfigureSearchUI, x => !IsSearchInProgress));
            }
        }

        public ICommand SelectExportFormatCommand
        {
            get
            {
                // Usable only while connected and not searching. The format dialog's result
                // decides whether an export starts.
                return _selectExportFormatCommand ?? (_selectExportFormatCommand = new RelayCommand(x =>
                {
                    LaunchSelectExportFormatUI();
                },
                x => ConnectContent == _disconnect && !IsSearchInProgress));
            }
        }

        public ICommand PerformSearchCommand
        {
            get
            {
                // Enabled only while connected, not searching, and with an active profile other
                // than the all-search profile. GetDatabaseTableSummaryDetails runs the search, and
                // the two callbacks handle either the result or the failure.
                return _performSearchCommand ?? (_performSearchCommand = new AsyncRelayCommand(GetDatabaseTableSummaryDetails,
                   x => ConnectContent == _disconnect && !IsSearchInProgress
                   && MelretroProfileOperations.GetActiveProfile() != null && MelretroProfileOperations.GetActiveProfile().Name != MelretroProfileOperations.AllSearchString,
                    GetDatabaseTableSummaryDetailsCompleted, GetDatabaseTableSummaryDetailsException));
            }
        }

        public ICommand RefreshDatabasesCommand
        {
            get
            {
                // Both refresh commands use the same connected-and-idle guard as
                // PerformSearchCommand, but without the profile check.
                return _refreshDatabasesCommand ?? (_refreshDatabasesCommand = new AsyncRelayCommand(RefreshDatabases, x => ConnectContent == _disconnect && !IsSearchInProgress,
                    RefreshDatabasesCompleted, RefreshDatabasesException));
            }
        }

        public ICommand RefreshTablesCommand
        {
            get
            {
                return _refreshTablesCommand ?? (_refreshTablesCommand = new AsyncRelayCommand(RefreshTables, x => ConnectContent == _disconnect && !IsSearchInProgress,
                    RefreshTablesCompleted, RefreshTablesException));
            }
        }

        public ICommand CancelSearchCommand
        {
            get
            {
                // Cancelling a search is offered only while one runs. Cancelling an export needs
                // only IsExportInProgress.
                return _cancelSearchCommand ?? (_cancelSearchCommand = new RelayCommand(CancelSearch,
                    x => ConnectContent == _disconnect && IsSearchInProgress));
            }
        }

        public ICommand CancelExportCommand
        {
            get
            {
                return _cancelExportCommand ?? (_cancelExportCommand = new RelayCommand(CancelExport,
                    x => IsExportInProgress));
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Holds either _connect or _disconnect. It is the button text, and the command guards also
        /// read it as the connection state.
        /// </summary>
        public string ConnectContent
        {
            get
            {
                return _connectContent;
            }
            set
            {
                _connectContent = value;
                NotifyPropertyChanged("ConnectContent");
            }
        }

        public string ActiveProfileName
        {
            get
            {
                return _activeProfileName;
            }
            set
            {
                _activeProfileName = value;
                NotifyPropertyChanged("ActiveProfileName");
            }
        }

        /// <summary>
        /// Set when a search starts and reset by ExecuteSearch's finally block and by CancelSearch.
        /// Every command guard except CancelExportCommand reads it.
        /// </summary>
        public bool IsSearchInProgress
        {
            get
            {
                return _isSearchInProgress;
            }
            set
            {
                _isSearchInProgress = value;
                NotifyPropertyChanged("IsSearchInProgress");
            }
        }

        public bool IsDatabaseSelected
        {
            get
            {
                return _isDatabaseSelected;
            }
            set
            {
                _isDatabaseSelected = value;
                NotifyPropertyChanged("IsDatabaseSelected");
            }
        }

        public bool IsTableListPopulated
        {
            get
            {
                return _isTableListPopulated;
            }
            set
            {
                _isTableListPopulated = value;
                NotifyPropertyChanged("IsTableListPopulated");
            }
        }

        /// <summary>
        /// Running total of ColumnsIdentified over the result rows, reset to zero whenever the
        /// results are cleared.
        /// </summary>
        public int ColumnIdentifiedCount
        {
            get
            {
                return _columnIdentifiedCount;
            }
            set
            {
                _columnIdentifiedCount = value;
                NotifyPropertyChanged("ColumnIdentifiedCount");
            }
        }

        public ICommand RequestToNavigate
        {
            get
            {
                return _requestToNavigate ?? (_requestToNavigate = new RelayCommand(Hyperlink_RequestNavigate));
            }
        }

        public string TooltipContent
        {
            get
            {
                return _tooltipContent;
            }
            set
            {
                _tooltipContent = value;
                NotifyPropertyChanged("TooltipContent");
            }
        }

        public string ServerConnectionStatus
        {
            get
            {
                return _serverConnectionStatus;
            }
            set
            {
                _serverConnectionStatus = value;
                NotifyPropertyChanged("ServerConnectionStatus");
            }
        }

        public ObservableCollection<string> Databases
        {
            get
            {
                return _databases;
            }
            set
            {
                _databases = value;
                NotifyPropertyChanged("Databases");
            }
        }

        /// <summary>
        /// Gets or sets the name of the database selected.
        /// </summary>
        /// <value>
        /// The name of the database selected.
        /// </value>
        public string DatabaseSelected
        {
            get
            {
                return _databaseSelected;
            }
            set
            {
                _databaseSelected = value;
                NotifyPropertyChanged("DatabaseSelected");
                // Any change of database empties the result grid and the column details before the
                // table list is touched.
                ClearDatabaseTableInfo();
                if (!String.IsNullOrEmpty(DatabaseSelected))
                {
                    // Choosing the all-databases placeholder leaves Tables holding only the table
                    // placeholder, which is then selected. The null check lets this path run from
                    // InitComponent before Tables exists.
                    if (DatabaseSelected.Equals(SelectBlankDatabaseText))
                    {
                        if (Tables != null && Tables.Count > 0)
                        {
                            Tables.Clear();
                            Tables.Add(SelectBlankTableText);
                            TableSelected = Tables.First();
                        }

                        return;
                    }

                    // A real database marks the table list as loading. PopulateTableListCompleted
                    // or PopulateTableListException sets IsTableListPopulated back to true.
                    IsDatabaseSelected = true;
                    IsTableListPopulated = false;

                    if (value != null)
                    {
                        // The old table names are removed at once and the new list loads
                        // asynchronously, so Tables stays empty until PopulateTableList replaces
                        // it.
                        Tables.Clear();
                        ICommand populateTablesCommand = new AsyncRelayCommand(PopulateTableList, null, PopulateTableListCompleted, PopulateTableListException);
                        populateTablesCommand.Execute(null);
                    }
                }
            }
        }

        private void PopulateTableListException(Exception obj)
        {
            // The loading flag is reset on failure as well as on success, so the view does not
            // stay in its loading state. The error text is shown only if a message box resolves.
            IsTableListPopulated = true;

            IMelretroMessageBox messageBoxWindow = MelretroAppContainer.ResolveInstance(typeof(IMelretroMessageBox)) as IMelretroMessageBox;
            if (messageBoxWindow != null) messageBoxWindow.ShowWindow(obj.Message, MelretroMessageBoxIcon.Error);
        }

        private void PopulateTableListCompleted(object obj)
        {
            IsTableListPopulated = true;
        }

        /// <summary>
        /// Tables are cached per database under the upper-cased name, so "Sales" and "SALES" share
        /// one entry. An entry holding an empty list is treated as missing, queried again and
        /// replaced.
        /// </summary>
        private void PopulateTableList(object obj)
        {
            //Getting all tables of database selected
            List<string> tableNames;

            _databaseTablesCache.TryGetValue(DatabaseSelected.ToUpper(), out tableNames);

            if (tableNames == null || tableNames.Count == 0)
            {
                tableNames = _dashboardModel.PopulateTables(DatabaseSelected);
                _databaseTablesCache[DatabaseSelected.ToUpper()] = tableNames;
            }

            // The list is rebuilt with the placeholder first and that entry selected. For example,
            // cached names Orders and Items give Tables of placeholder, Orders, Items, with the
            // placeholder (all tables) selected.
            Tables = new ObservableCollection<string>(tableNames);
            Tables.Insert(0, SelectBlankTableText);
            TableSelected = Tables.First();
        }

        private void ClearDatabaseTableInfo()
        {
            // The summary rows are cleared through Send on the UI thread. The column details are
            // cleared only when there were summary rows. With no ViewContext both collections are
            // left as they are, but the count and the empty-result flag are reset in every case.
            if (DatabaseTableSummaryInfo != null && DatabaseTableSummaryInfo.Count > 0)
            {
                if (ViewContext != null)
                    ViewContext.Send((param) =>
                    {   //On UI thread perform below action and hold current thread execution till task is completed
                        this.DatabaseTableSummaryInfo.Clear();
                    }, null);

                if (ColumnDetailsInfo != null && ColumnDetailsInfo.Count > 0 && ViewContext != null)
                    ViewContext.Send((param) =>
                    {   //On UI thread perform below action and hold current thread execution till task is completed
                        this.ColumnDetailsInfo.Clear();
                    }, null);
            }

            ColumnIdentifiedCount = 0;
            IsDatabaseAndTableSummaryInfoEmpty = false;
        }

        public ObservableCollection<string> Tables
        {
            get
            {
                return _tables;
            }
            set
            {
                _tables = value;
                NotifyPropertyChanged("Tables");
            }
        }

        public string TableSelected
        {
            get
            {
                return _tableSelected;
            }
            set
            {
                _tableSelected = value;
                NotifyPropertyChanged("TableSelected");
                // Each table change also empties the results, so any results shown belong to the
                // current database and table choice.
                ClearDatabaseTableInfo();
            }
        }

        public ObservableCollection<DatabaseTableSummary> DatabaseTableSummaryInfo
        {
            get
            {
                return _databaseTableSummaryInfo;
            }
            set
            {
                _databaseTableSummaryInfo = value;
                NotifyPropertyChanged("DatabaseTableSummaryInfo");
            }
        }

        public DatabaseTableSummary DatabaseTableSummarySelected
        {
            get
            {
                return _databaseTableSummarySelected;
            }
            set
            {
                _databaseTableSummarySelected = value;
                NotifyPropertyChanged("DatabaseTableSummarySelected");

                // Every assignment, including null, clears the column details and starts
                // GetColumnDetails asynchronously. With null that method loads nothing.
                ColumnDetailsInfo.Clear();
                ICommand getColumnDetailsCommand = new AsyncRelayCommand(GetColumnDetails, null, GetColumnDetailsCompleted, GetColumnDetailsException);
                getColumnDetailsCommand.Execute(null);
            }
        }

        public ObservableCollection<ColumnDetails> ColumnDetailsInfo
        {
            get
            {
                return _columnDetailsInfo;
            }
            set
            {
                _columnDetailsInfo = value;
                NotifyPropertyChanged("ColumnDetailsInfo");
            }
        }

        public bool IsExportInProgress
        {
            get
            {
                return _isExportInProgress;
            }
            set
            {
                _isExportInProgress = value;
                NotifyPropertyChanged("IsExportInProgress");
            }
        }

        /// <summary>
        /// Becomes true only when a finished search produced no rows. New selections and new
        /// searches set it back to false.
        /// </summary>
        public bool IsDatabaseAndTableSummaryInfoEmpty
        {
            get
            {
                return _isDatabaseAndTableSummaryInfoEmpty;
            }
            set
            {
                _isDatabaseAndTableSummaryInfoEmpty = value;
                NotifyPropertyChanged("IsDatabaseAndTableSummaryInfoEmpty");
            }
        }

        public bool IsGetColumnDetailsInProgress
        {
            get
            {
                return _isGetColumnDetailsInProgress;
            }
            set
            {
                _isGetColumnDetailsInProgress = value;
                NotifyPropertyChanged("IsGetColumnDetailsInProgress");
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Cancels the search.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void CancelSearch(object obj)
        {
            // The token is cancelled first so the Wait in GetDatabaseTableSummaryDetails returns
            // at once. The model's CancelOperation flag is set too, and ExecuteSearch stops before
            // the next database once it sees the token.
            _cancellationTokenSourceForSearch.Cancel();
            IsSearchInProgress = false;
            _dashboardModel.CancelOperation = true;
        }

        private void CancelExport(object obj)
        {
            // Cancelling ends the Wait in GetExportReportData, and ExecuteExport checks the token
            // before each result row.
            _cancellationTokenSourceForExport.Cancel();
            IsExportInProgress = false;
        }

        /// <summary>
        /// Launches the connect to server user interface.
        /// </summary>
        private void LaunchConnectToServerUI(object obj)
        {
            // While not connected the command opens the connect dialog. While connected it acts as
            // Disconnect and resets every control.
            if (ConnectContent != _disconnect)
            {
                // The flag brackets ShowWindow so LaunchCondition stays false while the dialog is
                // up.
                _isConnectInProgress = true;
                if (_connectToServerHandler == null)
                {
                    _connectToServerHandler = MelretroAppContainer.ResolveInstance(typeof(IConnectToServer)) as IConnectToServer;
                }

                _connectToServerHandler.ShowWindow();

                _isConnectInProgress = false;
            }
            else
            {
                ConnectContent = _connect;
                ResetAllControls();
            }
        }

        /// <summary>
        /// Launches the condition.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        bool LaunchCondition(object obj)
        {
            // While ServerConnectionStatus holds the connecting text, the result is false whatever
            // the other two values are.
            return ServerConnectionStatus != _connecting && !_isConnectInProgress && !IsSearchInProgress;
        }

        /// <summary>
        /// Launches the configure search user interface.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void LaunchConfigureSearchUI(object obj)
        {
            if (_configureSearchHandler == null)
            {
                _configureSearchHandler = MelretroAppContainer.ResolveInstance(typeof(IConfigureSearch)) as IConfigureSearch;
            }

            // The active profile is read after the dialog closes, so a change made there is picked
            // up.
            bool result = _configureSearchHandler.ShowWindow();
            Profile profile = MelretroProfileOperations.GetActiveProfile();

            if (profile != null)
            {
                // A different profile name always clears the results, while the same name clears
                // them only when the dialog returned true. The all-search profile is shown as None
                // Selected.
                if (!ActiveProfileName.Equals(profile.Name))
                {
                    ActiveProfileName = profile.Name == MelretroProfileOperations.AllSearchString ? "None Selected" : profile.Name;
                    ClearDatabaseTableInfo();
                }
                else if (result)
                {
                    ClearDatabaseTableInfo();
                }
            }
            else
            {
                // With no active profile the name shows None Selected, the results are cleared,
                // and PerformSearchCommand stays disabled.
                _log.Warn("No profiles set as active.");
                ActiveProfileName = "None Selected";
                ClearDatabaseTableInfo();
            }
        }

        private void LaunchSelectExportFormatUI()
        {
            if (_selectExportFormatHandler == null)
            {
                _selectExportFormatHandler = MelretroAppContainer.ResolveInstance(typeof(ISelectExportFormat)) as ISelectExportFormat;
            }

            // The name joins the cleaned server name and a timestamp. For example, a status of
            // PC\SQL gives PCSQL-Export- followed by a yyyyMMdd-hhmmss stamp, where hh is the hour
            // on a 12-hour clock.
            ExportReportDefaultFileName = string.Format("{0}-Export-{1}", FormatServerName(ServerConnectionStatus), System.DateTime.Now.ToString("yyyyMMdd-hhmmss"));

            string exportedCsvPath = string.Empty;
            if (_selectExportFormatHandler.ShowWindow(out exportedCsvPath, ExportReportDefaultFileName))
            {
                // The export runs only when the dialog returns true, as a separate asynchronous
                // command with its own completion and error callbacks.
                ICommand exportCommand = new AsyncRelayCommand(GetExportReportData, null, GetExportReportDataCompleted, GetExportReportDataException);
                exportCommand.Execute(null);
            }
        }

        private string FormatServerName(string serverConnectionStatus)
        {
            // The character class matches backslash, slash, double quote, colon, question mark,
            // asterisk, both angle brackets, vertical bar and plus. Every match is removed, so
            // PC\SQL becomes PCSQL.
            string illegalPattern = "[\\\\\\/\\\"\\:\\?\\*\\<\\>\\|+]";
            return Regex.Replace(serverConnectionStatus, illegalPattern, "");
        }
        
        private void GetExportReportData(object obj)
        {
            try
            {
                // The flag enables CancelExportCommand. GetExportReportDataCompleted or
                // GetExportReportDataException clears it.
                IsExportInProgress = true;

                // The previous source is disposed before a new one replaces it, so the field holds
                // the current export's token.
                if (_cancellationTokenSourceForExport != null)
                {
                    _cancellationTokenSourceForExport.Dispose();
                }

                _cancellationTokenSourceForExport = new CancellationTokenSource();
                var token = _cancellationTokenSourceForExport.Token;
                Task task = Task.Factory.StartNew(() =>
                    {
                        ExecuteExport();
                    }, token);

                try
                {
                    // Wait blocks until the task ends or the token is cancelled. A cancel throws
                    // OperationCanceledException, which is only logged, so the method returns
                    // while the task may still be running. A failure inside the task comes out of
                    // Wait wrapped in an AggregateException and reaches the outer catch.
                    task.Wait(token);
                }
                catch (OperationCanceledException operationCancelledExc)
                {
                    _log.Error(operationCancelledExc.Message);
                }
            }
            catch (Exception exc)
            {
                _log.Error(exc.Message);
                // The rethrow passes the failure on to the command's error callback.
                throw;
            }
        }

        private void ExecuteExport()
        {
            //Exports
            List<ColumnDetails> exportColumnDetails = new List<ColumnDetails>();

            // Column details are fetched again for each summary row by its RecordIdentifier and
            // gathered into one list.
            foreach (var databaseTableSummaryRecord in DatabaseTableSummaryInfo)
            {
                // On cancellation the rows gathered so far are dropped and the loop ends, so the
                // report call below receives an empty list.
                if (_cancellationTokenSourceForExport.IsCancellationRequested)
                {
                    if (exportColumnDetails.Count > 0)
                        exportColumnDetails.Clear();

                    break;
                }
                else
                {
                    List<ColumnDetails> tableWiseColumnDetails = _dashboardModel.PopulateColumnDetails(databaseTableSummaryRecord.RecordIdentifier);
                    exportColumnDetails.AddRange(tableWiseColumnDetails);
                }
            }

            _dashboardModel.DashboardExportReport(exportColumnDetails);
        }

        private void GetExportReportDataCompleted(object obj)
        {
            IsExportInProgress = false;
        }

        private void GetExportReportDataException(Exception obj)
        {
            // Shows the error, then clears the flag so the cancel command turns disabled again.
            IMelretroMessageBox messageBoxWindow = MelretroAppContainer.ResolveInstance(typeof(IMelretroMessageBox)) as IMelretroMessageBox;
            if (messageBoxWindow != null) messageBoxWindow.ShowWindow(obj.Message, MelretroMessageBoxIcon.Error);

            IsExportInProgress = false;
        }

        /// <summary>
        /// Gets the database table summary details.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void GetDatabaseTableSummaryDetails(object obj)
        {
            try
            {
                // The flags are set before the task starts, so the search commands become disabled
                // and the no-results message is hidden.
                IsSearchInProgress = true;
                IsDatabaseAndTableSummaryInfoEmpty = false;
                if (_cancellationTokenSourceForSearch != null)
                {
                    _cancellationTokenSourceForSearch.Dispose();
                }

                _cancellationTokenSourceForSearch = new CancellationTokenSource();
                var token = _cancellationTokenSourceForSearch.Token;
                Task task = Task.Factory.StartNew(() =>
                    {
                        ExecuteSearch(null);
                    }, token);

                try
                {
                    // Uses the same waiting pattern as GetExportReportData. A cancel from
                    // CancelSearch ends the Wait with OperationCanceledException, which is logged,
                    // and the method returns normally with the token marked cancelled.
                    task.Wait(token);
                }
                catch (OperationCanceledException operationCancelledExc)
                {
                    _log.Error(operationCancelledExc.Message);
                }
            }
            catch (Exception exc)
            {
                _log.Error(exc.Message);
                // The rethrown exception lets the command's error callback,
                // GetDatabaseTableSummaryDetailsException, show the failure.
                throw exc;
            }
        }

        private void PerformSearchCompleted(bool x)
        {
            // This is passed to the model as the completion callback. On the UI thread it
            // reselects the first row only when the search was cancelled, because the completed
            // handler skips sorting and selection in that case.
            if (ViewContext != null)
            {
                ViewContext.Post((m) =>
                {
                    if (_cancellationTokenSourceForSearch.IsCancellationRequested)
                    {
                        // Setting null first makes the setter clear the column details before the
                        // first row is set and its details are loaded.
                        DatabaseTableSummarySelected = null;
                        DatabaseTableSummarySelected = DatabaseTableSummaryInfo.FirstOrDefault();
                    }
                }, null);
            }
        }

        private void PerformSearchInProgress(List<DatabaseTableSummary> databaseSummary)
        {
            // Each row is posted separately with the row as state, so rows are added on the UI
            // thread in arrival order while the worker keeps going.
            foreach (DatabaseTableSummary row in databaseSummary)
            {
                ViewContext.Post((x) =>
                {
                    this.DatabaseTableSummaryInfo.Add((x as DatabaseTableSummary));
                    // The count adds up per row: rows with 3 and 5 identified columns give 8.
                    ColumnIdentifiedCount += (x as DatabaseTableSummary).ColumnsIdentified;

                    // After a cancel, each late row triggers a re-sort by ColumnsIdentified,
                    // highest first, which replaces the collection.
                    if (_cancellationTokenSourceForSearch.IsCancellationRequested)
                    {
                        DatabaseTableSummaryInfo = new ObservableCollection<DatabaseTableSummary>(DatabaseTableSummaryInfo.OrderByDescending(m => m.ColumnsIdentified));
                    }
                }, row);
            }
        }

        /// <summary>
        /// Gets the database table summary details completed.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void GetDatabaseTableSummaryDetailsCompleted(object obj)
        {
            // The view is resolved once and kept in the field.
            if (_dashboardViewHandler == null)
            {
                _dashboardViewHandler = MelretroAppContainer.ResolveInstance(typeof(IDashboardView)) as IDashboardView;
            }

            _dashboardViewHandler.SearchCompleted();

            // The animation starts only for a search that was not cancelled and found at least one
            // column.
            if (!_cancellationTokenSourceForSearch.IsCancellationRequested && ColumnIdentifiedCount != 0)
            {
                _dashboardViewHandler.StartStoryboard();
            }

            if (DatabaseTableSummaryInfo.Count == 0)
            {
                IsDatabaseAndTableSummaryInfoEmpty = true;
            }
            else
            {
                IsDatabaseAndTableSummaryInfoEmpty = false;

                if (!_cancellationTokenSourceForSearch.IsCancellationRequested)
                {
                    // Rows are sorted by ColumnsIdentified, highest first, so counts 2, 7 and 4
                    // become 7, 4 and 2, and the top row is selected. The null assignment first
                    // clears the column details, then the second assignment loads details for the
                    // new first row.
                    DatabaseTableSummaryInfo = new ObservableCollection<DatabaseTableSummary>(DatabaseTableSummaryInfo.OrderByDescending(x => x.ColumnsIdentified));
                    DatabaseTableSummarySelected = null;
                    DatabaseTableSummarySelected = DatabaseTableSummaryInfo.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Gets the database table summary details exception.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void GetDatabaseTableSummaryDetailsException(Exception obj)
        {
            // Clearing the flag keeps a failed search from showing the no-results message.
            IsDatabaseAndTableSummaryInfoEmpty = false;
            IMelretroMessageBox messageBoxWindow = MelretroAppContainer.ResolveInstance(typeof(IMelretroMessageBox)) as IMelretroMessageBox;

            if (messageBoxWindow != null) messageBoxWindow.ShowWindow(obj.Message, MelretroMessageBoxIcon.Error);
        }

        /// <summary>
        /// Gets the column details.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void GetColumnDetails(object obj)
        {
            // A null selection loads nothing and leaves the progress flag untouched. The details
            // stay as the setter cleared them.
            if (DatabaseTableSummarySelected != null)
            {
                IsGetColumnDetailsInProgress = true;
                // Details are sorted by MatchedColumns. The setter replaces the whole collection,
                // so bindings to the old instance are updated through the change notification.
                ColumnDetailsInfo = new ObservableCollection<ColumnDetails>(_dashboardModel.PopulateColumnDetails(DatabaseTableSummarySelected.RecordIdentifier).OrderBy(x => x.MatchedColumns));
            }
        }

        /// <summary>
        /// Gets the column details completed.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void GetColumnDetailsCompleted(object obj)
        {
            if (_dashboardViewHandler == null)
            {
                _dashboardViewHandler = MelretroAppContainer.ResolveInstance(typeof(IDashboardView)) as IDashboardView;
            }

            // Completion notifies the view and clears the progress flag. An empty result is only
            // logged.
            _dashboardViewHandler.SummarySearchCompleted();
            IsGetColumnDetailsInProgress = false;

            if (ColumnDetailsInfo.Count == 0)
            {
                _log.Info("Could not populate Column Details.");
            }
        }

        /// <summary>
        /// Gets the column details exception.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void GetColumnDetailsException(Exception obj)
        {
            IsGetColumnDetailsInProgress = false;
            IMelretroMessageBox messageBoxWindow = MelretroAppContainer.ResolveInstance(typeof(IMelretroMessageBox)) as IMelretroMessageBox;

            if (messageBoxWindow != null) messageBoxWindow.ShowWindow(obj.Message, MelretroMessageBoxIcon.Error);
        }

        private void RefreshDatabases(object obj)
        {
            // The work is sent to the UI thread, where the database query runs; a failed query
            // comes back here and reaches RefreshDatabasesException.
            ViewContext.Send((x) =>
            {
                Databases.Clear();
                // An empty name runs the setter's clearing step but skips table loading, because
                // the setter does nothing more for an empty value.
                DatabaseSelected = string.Empty;
                Databases = new ObservableCollection<string>(_dashboardModel.PopulateDatabases());
                Tables.Clear();
                Tables.Add(SelectBlankTableText);
            }, null);
        }

        private void RefreshDatabasesCompleted(object obj)
        {
            ColumnIdentifiedCount = 0;
            TableSelected = Tables.First();
            // The placeholder is inserted at index 0 of the refreshed list.
            Databases.Insert(0, SelectBlankDatabaseText);
            // Selecting the placeholder resets Tables to the table placeholder. The cache is
            // emptied last, so every database's tables are queried again on next use.
            DatabaseSelected = Databases.First();
            _databaseTablesCache.Clear();
        }

        private void RefreshDatabasesException(Exception obj)
        {
            IMelretroMessageBox messageBoxWindow = MelretroAppContainer.ResolveInstance(typeof(IMelretroMessageBox)) as IMelretroMessageBox;
            if (messageBoxWindow != null) messageBoxWindow.ShowWindow(obj.Message, MelretroMessageBoxIcon.Error);
        }

        private void RefreshTables(object obj)
        {
            // The query runs in a post to the UI thread, and the completed handler can act on the
            // old Tables instance before the post replaces it.
            ViewContext.Post((x) =>
            {
                Tables.Clear();
                // The empty selection clears the results before the new table list arrives.
                TableSelected = string.Empty;
                Tables = new ObservableCollection<string>(_dashboardModel.PopulateTables(DatabaseSelected));
            }, null);
        }

        private void RefreshTablesCompleted(object obj)
        {
            // The count reset and the placeholder selection match the state of a freshly loaded
            // table list.
            ColumnIdentifiedCount = 0;
            Tables.Insert(0, SelectBlankTableText);
            TableSelected = Tables.First();
            // The placeholder entry at index 0 is left out of the cached list, so a search over all
            // tables from the cache passes only table names. The indexer overwrites any existing
            // entry instead of throwing as Add would.
            _databaseTablesCache[DatabaseSelected.ToUpper()] = (Tables != null && Tables.Count > 0) ? Tables.Skip(1).ToList() : new List<string>();
        }

        private void RefreshTablesException(Exception obj)
        {
            IMelretroMessageBox messageBoxWindow = MelretroAppContainer.ResolveInstance(typeof(IMelretroMessageBox)) as IMelretroMessageBox;
            if (messageBoxWindow != null) messageBoxWindow.ShowWindow(obj.Message, MelretroMessageBoxIcon.Error);
        }

        /// <summary>
        /// Executes the search.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void ExecuteSearch(object obj)
        {
            try
            {
                //Clears old results in cache and grid
                _dashboardModel.ClearCache();
                string DatabaseName = string.Empty;
                IsDatabaseAndTableSummaryInfoEmpty = false;
                // The UI collections are cleared synchronously before any new rows can be posted,
                // so old and new results do not mix.
                ViewContext.Send((param) =>
                {   //On UI thread perform below action and hold current thread execution till task is completed
                    this.DatabaseTableSummaryInfo.Clear();
                    this.ColumnDetailsInfo.Clear();
                    this.ColumnIdentifiedCount = 0;
                    IsSearchInProgress = true;
                }, null);

                // The selection is read once, after clearing. For a single table, tableNames holds
                // just that name.
                DatabaseName = DatabaseSelected;

                //If no database is selected, get Database table summary details of all databases and tables
                if (DatabaseName == SelectBlankDatabaseText)
                {
                    // Every database except the placeholder is searched, compared
                    // case-insensitively. The token is checked before each one, so a cancel takes
                    // effect between databases.
                    foreach (string databaseName in Databases.Where(x => x.ToUpper() != SelectBlankDatabaseText.ToUpper()))
                    {
                        if (_cancellationTokenSourceForSearch.IsCancellationRequested)
                            break;

                        List<string> tableNames;

                        // An empty cached list is used as it is here. Add is reached only after
                        // TryGetValue missed the same upper-cased key, so it does not meet a
                        // duplicate.
                        if (!_databaseTablesCache.TryGetValue(databaseName.ToUpper(), out tableNames))
                        {
                            tableNames = _dashboardModel.PopulateTables(databaseName);

                            _databaseTablesCache.Add(databaseName.ToUpper(), tableNames);
                        }

                        // Result rows come back through PerformSearchInProgress and the end
                        // through PerformSearchCompleted, and both post to the UI thread.
                        _dashboardModel.PopulateDatabaseTableSummary(databaseName, tableNames, x => { PerformSearchInProgress(x); }, x => { PerformSearchCompleted(x); });
                    }
                }
                else
                {
                    List<string> tableNames;
                    string tableName = TableSelected;

                    if (tableName == SelectBlankTableText)
                    {
                        // With all tables chosen, the list comes only from the cache that the
                        // table load filled; if the load has not finished, tableNames is null and is
                        // passed on as is.
                        _databaseTablesCache.TryGetValue(DatabaseName.ToUpper(), out tableNames);
                    }
                    else
                    {
                        tableNames = new List<string>() { TableSelected };
                    }

                    _dashboardModel.PopulateDatabaseTableSummary(DatabaseName, tableNames, x => { PerformSearchInProgress(x); }, x => { PerformSearchCompleted(x); });
                }
            }
            catch (Exception exc)
            {
                // A failed search ends and reaches the command's error handler.
                _log.Error(exc.Message);
                throw;
            }
            finally
            {
                // Runs after success, failure and cancel, so the search commands become available
                // again.
                IsSearchInProgress = false;
            }
        }

        /// <summary>
        /// Opens a fixed web address through the shell.
        /// </summary>
        private void Hyperlink_RequestNavigate(object obj)
        {
            Process.Start("http://community.example/forums/sql-column-search/");
        }

        /// <summary>
        /// Runs inside the post-connect command and sends the work to the UI thread, so
        /// OnUpdateComplete fires after the databases are loaded and a failure reaches OnAnyError.
        /// </summary>
        private void StartUpdatingUI(object obj)
        {
            if (ViewContext != null)
            {
                ViewContext.Send((x) =>
                {
                    Databases = new ObservableCollection<string>(_dashboardModel.PopulateDatabases());
                    Databases.Insert(0, SelectBlankDatabaseText);
                    DatabaseSelected = Databases.First();
                    // Setting DatabaseSelected to the placeholder has reset Tables to the table
                    // placeholder when Tables was non-empty, so its first entry is that
                    // placeholder.
                    TableSelected = Tables.First();
                }, null);
            }
        }

        private void OnAnyError(Exception obj)
        {
            // Logs the error, ends the process begun by OnBeginProcess, shows the message, returns
            // the button to Connect and reopens the connect dialog.
            _log.Error(obj.Message, obj.StackTrace);

            #region Broadcast Connection failed               
            if (OnEndProcess != null)
                this.OnEndProcess();
            #endregion

            IMelretroMessageBox messageBoxWindow = MelretroAppContainer.ResolveInstance(typeof(IMelretroMessageBox)) as IMelretroMessageBox;

            if (messageBoxWindow != null)
                messageBoxWindow.ShowWindow(obj.Message, MelretroMessageBoxIcon.Error);

            ConnectContent = _connect;

            if (_connectToServerHandler == null)
            {
                _connectToServerHandler = MelretroAppContainer.ResolveInstance(typeof(IConnectToServer)) as IConnectToServer;
            }

            _connectToServerHandler.ShowWindow();

            _isConnectInProgress = false;
        }

        private void OnUpdateComplete(object obj)
        {
            // The flag keeps LaunchCondition false while OnEndProcess handlers run.
            _isConnectInProgress = true;
            if (this.OnEndProcess != null)
                this.OnEndProcess();
            _isConnectInProgress = false;
        }
        #endregion

        #region Events

        private void RegisterEvents()
        {
            if (_connectToServerModel != null)
            {
                // Subscribed once from InitComponent. app_OnDispose removes both handlers.
                _connectToServerModel.OnConnecting += new ConnectEventHandler(OnConnecting);
                _connectToServerModel.OnConnectionComplete += new ConnectionCompleteEventHandler(OnConnectionComplete);
            }
        }

        private void OnConnecting()
        {
            ServerConnectionStatus = _connecting;
            LaunchConnectToServerCommand.CanExecute(null);
        }

        private void OnConnectionComplete(HostInformation connectionStatus)
        {
            // On success the status shows the server name. Otherwise it shows the failure text,
            // which ResetAllControls then keeps.
            ServerConnectionStatus = connectionStatus.Status == ConnectionStatus.Connected ? connectionStatus.ConnectionParameters.ServerName : _connectionFailed;

            if (connectionStatus.Status == ConnectionStatus.Connected)
            {
                ConnectContent = _disconnect;
                _hostInformation = connectionStatus;

                // The name is added only once, compared case-insensitively, so HOST\SQL and
                // host\sql count as one server.
                if (!_hostInformation.ConnectedServers.Any(x => x.ToUpper() == connectionStatus.ConnectionParameters.ServerName.ToUpper()))
                {
                    _hostInformation.ConnectedServers.Add(connectionStatus.ConnectionParameters.ServerName);
                }

                TooltipContent = "Disconnect from SQL Server";

                #region Broadcast Connection successfull               
                if (OnBeginProcess != null)
                    this.OnBeginProcess();
                #endregion

                // The database load runs as an asynchronous command. Its completion raises
                // OnEndProcess, and its error path goes through OnAnyError, which also reopens the
                // connect dialog.
                ICommand updateCommand = new AsyncRelayCommand((x) =>
                {
                    StartUpdatingUI(connectionStatus);
                }
                , null, OnUpdateComplete, OnAnyError);
                updateCommand.Execute(null);

            }
            else
            {
                ResetAllControls();
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Resets all controls.
        /// </summary>
        private void ResetAllControls()
        {
            _hostInfo = null;

            // Each list is reset to its placeholder on the UI thread, but only when it has entries
            // and a ViewContext exists.
            if (Tables != null && Tables.Count > 0 && ViewContext != null)
                ViewContext.Send((param) =>
                {
                    this.Tables.Clear();
                    this.Tables.Add(SelectBlankTableText);
                }, null);

            if (Databases != null && Databases.Count > 0 && ViewContext != null)
                ViewContext.Send((param) =>
                {
                    this.Databases.Clear();
                    this.Databases.Add(SelectBlankDatabaseText);
                }, null);

            // A failure status survives the reset. Any other status, including a server name after
            // a disconnect, is cleared.
            ServerConnectionStatus = ServerConnectionStatus == _connectionFailed ? _connectionFailed : string.Empty;

            if (DatabaseTableSummaryInfo != null && DatabaseTableSummaryInfo.Count > 0 && ViewContext != null)
                ViewContext.Send((param) =>
                {
                    this.DatabaseTableSummaryInfo.Clear();
                }, null);

            if (ColumnDetailsInfo != null && ColumnDetailsInfo.Count > 0 && ViewContext != null)
                ViewContext.Send((param) =>
                {
                    this.ColumnDetailsInfo.Clear();
                }, null);

            ColumnIdentifiedCount = 0;
            // Table lists belong to the server that was connected.
            _databaseTablesCache.Clear();

            ConnectContent = _connect;
            TooltipContent = "Connect To SQL Server Instance";

            // The view is resolved once and kept in the field.
            _dashboardView = _dashboardView ?? MelretroAppContainer.ResolveInstance(typeof(IDashboardView)) as IDashboardView;
            if (_dashboardView != null)
            {
                _dashboardView.ResetAll();
            }
        }

        private void ShowInvalidServerWarningWindow()
        {
            // The message box is resolved on first use and reused for later warnings.
            if (_warningOnConnectionHandler == null)
            {
                _warningOnConnectionHandler = MelretroAppContainer.ResolveInstance(typeof(IMelretroMessageBox)) as IMelretroMessageBox;
            }

            _warningOnConnectionHandler.ShowWindow("Failed to connect. Please try again.", MelretroMessageBoxIcon.Error);
        }

        private void app_OnDispose()
        {
            if (_connectToServerModel != null)
            {
                // Removing a new delegate for the same method and target detaches the handlers
                // added in RegisterEvents.
                _connectToServerModel.OnConnecting -= new ConnectEventHandler(OnConnecting);
                _connectToServerModel.OnConnectionComplete -= new ConnectionCompleteEventHandler(OnConnectionComplete);
            }

            // Both token sources are disposed when the container raises its dispose event.
            if (_cancellationTokenSourceForSearch != null)
            {
                _cancellationTokenSourceForSearch.Dispose();
            }

            if (_cancellationTokenSourceForExport != null)
            {
                _cancellationTokenSourceForExport.Dispose();
            }
        }
        #endregion

        #region Init Component
        /// <summary>
        /// Method to initialize the components on the UI.
        /// </summary>
        private void InitComponent()
        {
            try
            {
                IsSearchInProgress = false;

                ColumnIdentifiedCount = 0;

                // The summary collection and the cache are created before DatabaseSelected is set,
                // because its setter clears the summary. Tables is still null at that point, which
                // the setter's placeholder branch checks for.
                DatabaseTableSummaryInfo = new ObservableCollection<DatabaseTableSummary>();
                _databaseTablesCache = new Dictionary<string, List<string>>(); //Will be used to populate Tables for specific Database
                Databases = new ObservableCollection<string>() { SelectBlankDatabaseText };
                DatabaseSelected = Databases.First();
                ColumnDetailsInfo = new ObservableCollection<ColumnDetails>();
                Tables = new ObservableCollection<string>() { SelectBlankTableText };
                TableSelected = Tables.First();

                _hostInformation = new HostInformation() { ConnectedServers = new List<string>() };

                ConnectContent = _connect;
                TooltipContent = "Connect to SQL Server Instance";
                ServerConnectionStatus = "";
                // Services are resolved after the collections are built, and RegisterEvents relies
                // on _connectToServerModel being resolved first.
                _log = MelretroAppContainer.ResolveInstance(typeof(TracerX.Logger)) as TracerX.Logger;
                _dashboardModel = MelretroAppContainer.ResolveInstance(typeof(IDashboardModel)) as IDashboardModel;
                _connectToServerModel = MelretroAppContainer.ResolveInstance(typeof(IConnectToServerModel)) as IConnectToServerModel;
                RegisterEvents();
                _hostInfo = null;

                // app_OnDispose is attached to the container's dispose event for cleanup.
                MelretroAppContainer appContainer = MelretroAppContainer.ResolveInstance(typeof(MelretroAppContainer)) as MelretroAppContainer;
                appContainer.OnDispose += new MelretroAppContainer.DisposeHandler(app_OnDispose);

                // Taken from the constructing thread. Sends and posts from worker code go through
                // this context.
                ViewContext = SynchronizationContext.Current;

                //Fetching details of active profile on initializing the components
                Profile profile = MelretroProfileOperations.GetActiveProfile();

                if (profile != null)
                {
                    // The all-search profile is shown as None Selected, the same rule
                    // LaunchConfigureSearchUI applies.
                    ActiveProfileName = profile.Name == MelretroProfileOperations.AllSearchString ? "None Selected" : profile.Name;
                }
                else
                {
                    _log.Warn("No profiles set as active.");
                    ActiveProfileName = "None Selected";
                }
            }
            catch (Exception ex)
            {
                // Any failure during setup is logged and not rethrown.
                _log.Error(ex.Message, ex.StackTrace, ex);
            }
        }
        #endregion
    }
}
