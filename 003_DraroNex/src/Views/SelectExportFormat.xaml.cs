using System.Windows;
using DraroNex.Helper;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Interfaces.Views;

namespace DraroNex.Views
{
    /// <summary>
    /// Asks whether to export to CSV and, through the save dialog, for the file.
    /// </summary>
    public partial class SelectExportFormat : Window, ISelectExportFormat
    {
        private readonly ISelectExportFormatViewModel _viewModel;

        public SelectExportFormat()
        {
            InitializeComponent();
            _viewModel = MelretroAppContainer.ResolveInstance(typeof(ISelectExportFormatViewModel)) as ISelectExportFormatViewModel;
            DataContext = _viewModel;
            // The close box of a shown window cancels it: the window is hidden, to be shown again.
            Closing += (sender, e) => { if (IsVisible) { e.Cancel = true; _viewModel.ExitSelectExportFormatWindowCommand.Execute(null); } };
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

        public void HideWindow()
        {
            Hide();
        }

        public void CloseWindow()
        {
            Close();
        }
    }
}
