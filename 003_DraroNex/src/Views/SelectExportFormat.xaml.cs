using DraroNex.Helper;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Interfaces.Views;

namespace DraroNex.Views
{
    /// <summary>
    /// Asks whether to export to CSV and, through the save dialog, for the file.
    /// </summary>
    public partial class SelectExportFormat : DialogWindow, ISelectExportFormat
    {
        private readonly ISelectExportFormatViewModel _viewModel;

        public SelectExportFormat()
        {
            InitializeComponent();
            _viewModel = MelretroAppContainer.ResolveInstance(typeof(ISelectExportFormatViewModel)) as ISelectExportFormatViewModel;
            DataContext = _viewModel;
            CancelOnClose(_viewModel.ExitSelectExportFormatWindowCommand);
        }

        /// <summary>
        /// True, with the file's path, when a file was chosen.
        /// </summary>
        public bool ShowWindow(out string fileName, string exportReportDefaultFileName)
        {
            _viewModel.ExportReportDefaultFileName = exportReportDefaultFileName;
            _viewModel.InitData();
            ShowDialog();
            fileName = _viewModel.FileName;
            return !string.IsNullOrEmpty(fileName);
        }
    }
}
