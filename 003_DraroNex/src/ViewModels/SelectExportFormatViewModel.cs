/*
 * Lets the user confirm a CSV export of column search results and choose a target file, then saves
 * the file when the dashboard model raises its export-report event. The constructor subscribes to
 * that event and to the app container's dispose event, whose handler removes the subscription
 * again. The export command runs only while the CSV Yes option is checked. It shows a save dialog,
 * stores the chosen path in FileName (empty on cancel) and hides the window. When the dashboard
 * event arrives, its column details are copied into ExportReportData and saved with whatever
 * FileName holds at that moment.
 */
using DraroNex.Helper;
using DraroNex.Interfaces.Models;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Interfaces.Views;
using DraroNex.Models;
using System;
using System.Windows.Input;
using System.IO;
using System.Windows.Forms;

namespace DraroNex.ViewModels
{
    public class SelectExportFormatViewModel : ViewModelBase, ISelectExportFormatViewModel
    {
        #region private fields
        /// <summary>
        /// Created up front so the event handler and the export command can set members on it
        /// without a null check; only ColumnDetails and FileType are written here.
        /// </summary>
        private ExportReportModel _exportReportData = new ExportReportModel();
        private ICommand _exitSelectExportFormatWindowCommand;
        private ICommand _exportToFileCommand;
        private ISelectExportFormat _selectExportFormatHandler;
        private IExportReport _exportReportHandler;
        private ISelectExportFormatModel _selectExportFormatModel;
        private IDashboardModel _dashboardModel;
        bool _isCsvYesChecked;
        bool _isCsvNoChecked;
        private string _exportReportDefaultFileName;

        #endregion private fields

        #region members

        /// <summary>
        /// A relative path that ExportReportToFile places under the user's documents folder.
        /// </summary>
        string exportReportFolder = "Melretro\\SQLColumnSearch\\Export";
        #endregion       


        #region constructor

        public SelectExportFormatViewModel()
        {
            InitComponent();
        }
        #endregion constructor

        #region Properties
        public bool IsCsvYesChecked
        {
            get { return _isCsvYesChecked; }
            set
            {
                _isCsvYesChecked = value;
                NotifyPropertyChanged("IsCsvYesChecked");
            }
        }
        public bool IsCsvNoChecked
        {
            get { return _isCsvNoChecked; }
            set
            {
                _isCsvNoChecked = value;
                NotifyPropertyChanged("IsCsvNoChecked");
            }
        }

        #region
        public ExportReportModel ExportReportData
        {
            get { return _exportReportData; }
            set
            {
                _exportReportData = value;
                NotifyPropertyChanged("ExportReportData");
            }
        }
        #endregion

        #endregion

        #region Commands

        public ICommand ExitSelectExportFormatWindowCommand
        {
            get
            {
                return _exitSelectExportFormatWindowCommand ?? (_exitSelectExportFormatWindowCommand = new RelayCommand(CloseWindow));
            }
        }


        public ICommand ExportToFileCommand
        {
            get
            {
                // Built once and cached; the predicate lets the command run only while
                // IsCsvYesChecked is true, so the No default from InitData keeps export disabled.
                return _exportToFileCommand ?? (_exportToFileCommand = new RelayCommand(ExportReportToFile, x => IsCsvYesChecked));
            }
        }
        #endregion Commands

        #region public methods
        public void InitData()
        {
            // Default selection is No, which leaves ExportToFileCommand unable to run until the
            // user checks Yes.
            IsCsvYesChecked = false;
            IsCsvNoChecked = true;
        }

        public string FileName { get; private set; }

        public string ExportReportDefaultFileName
        {
            get { return _exportReportDefaultFileName; }
            set
            {
                _exportReportDefaultFileName = value;
                NotifyPropertyChanged("ExportReportDefaultFileName");
            }
        }

        #endregion public methods

        #region private methods

        private void InitComponent()
        {
            _dashboardModel = MelretroAppContainer.ResolveInstance(typeof(IDashboardModel)) as IDashboardModel;
            RegisterEvents();
            MelretroAppContainer appContainer = MelretroAppContainer.ResolveInstance(typeof(MelretroAppContainer)) as MelretroAppContainer;
            // The dispose handler detaches the dashboard subscription, so the dashboard stops
            // calling into this view model once the container is disposed.
            appContainer.OnDispose += new MelretroAppContainer.DisposeHandler(app_OnDispose);
        }

        private void RegisterEvents()
        {
            if (_dashboardModel != null)
            {
                _dashboardModel.OnDashboardExportReport += new DashboardDataEventHandler(OnDashboardExportReport);
            }
        }

        void app_OnDispose()
        {
            if (_dashboardModel != null)
            {
                // A new delegate still removes the earlier one, because delegates compare equal
                // when they wrap the same method on the same instance.
                _dashboardModel.OnDashboardExportReport -= new DashboardDataEventHandler(OnDashboardExportReport);              
            }
        }

        private void OnDashboardExportReport(ExportReportModel exportReportModel)
        {
            // An event without a model or without column details is ignored, and nothing is saved.
            if (exportReportModel != null && exportReportModel.ColumnDetails != null)
            {
                ExportReportData.ColumnDetails = exportReportModel.ColumnDetails;
                _selectExportFormatModel = MelretroAppContainer.ResolveInstance(typeof(ISelectExportFormatModel)) as ISelectExportFormatModel;
                // Saves with the FileName current at event time: the dialog path, or an empty
                // string after a cancel or a close through CloseWindow(object).
                _selectExportFormatModel.SaveFile(ExportReportData, FileName);
            }
        }
        private void CloseWindow(object obj)
        {
            // Clearing the name first means a dashboard export event after this close passes an
            // empty name to SaveFile.
            FileName = string.Empty;
            CloseWindow();
        }

        private void CloseWindow()
        {
            if (_selectExportFormatHandler == null)
            {
                _selectExportFormatHandler = MelretroAppContainer.ResolveInstance(typeof(ISelectExportFormat)) as ISelectExportFormat;
            }
            _selectExportFormatHandler.HideWindow();
            // Unchecked again, which also disables the export command for the next opening.
            IsCsvYesChecked = false;
        }
                     

        private void ExportReportToFile(object obj)
        {
            // For example, a documents folder of C:\Users\x\Documents yields
            // C:\Users\x\Documents\Melretro\SQLColumnSearch\Export as the dialog's starting
            // folder.
            string myDocumentspath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), exportReportFolder); 

            if (!Directory.Exists(myDocumentspath))
            {
                Directory.CreateDirectory(myDocumentspath);
            }
            // Set before the dialog opens, so the format stays CSV whatever extension the user
            // types.
            ExportReportData.FileType = ExportReportFileType.CSV;
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {                
                CheckPathExists = true,
                Title = "Export SQL Column Search",
                OverwritePrompt = true,
                RestoreDirectory = true,
                ValidateNames = true,
                DefaultExt = "csv",
                Filter = "csv files (*.csv)|*.csv|All files (*.*)|*.*",
                FileName = ExportReportDefaultFileName,
                InitialDirectory = myDocumentspath
            };

            // A cancelled dialog yields an empty FileName instead of keeping an earlier selection.
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                FileName = saveFileDialog.FileName;
            }
            else
            {
                FileName = string.Empty;
            }
                       
            // Uses the overload that keeps FileName, so the chosen path is still there for the
            // dashboard event.
            CloseWindow();
        }        

        #endregion private methods

    }

}
