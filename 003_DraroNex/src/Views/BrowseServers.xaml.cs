using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using DraroNex.Helper;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Interfaces.Views;

namespace DraroNex.Views
{
    /// <summary>
    /// Lists the SQL Server instances found on the network while the search runs; Enter or OK picks
    /// one.
    /// </summary>
    public partial class BrowseServers : DialogWindow, IBrowseServers
    {
        private readonly IBrowseServersViewModel _viewModel;

        public BrowseServers()
        {
            InitializeComponent();
            _viewModel = MelretroAppContainer.ResolveInstance(typeof(IBrowseServersViewModel)) as IBrowseServersViewModel;
            DataContext = _viewModel;
            CancelOnClose(_viewModel.CancelCommand);
        }

        /// <summary>
        /// Shows the list modally while it is filled off the UI thread, and returns the chosen
        /// server's name, or null.
        /// </summary>
        public string ShowBrowseServers()
        {
            _viewModel.IsEnterKeyPressed = false;
            _viewModel.SelectedMachineName = null;
            _viewModel.InitialText = "Loading...";
            loading.Visibility = Visibility.Visible;
            Task.Run(() => _viewModel.PopulateHostNames());
            ShowDialog();
            return _viewModel.SelectedMachineName?.MachineName;
        }

        public void HideDialog()
        {
            HideWindow();
        }

        public void ProcessCompleted()
        {
            Dispatcher.Invoke(() => loading.Visibility = Visibility.Collapsed);
        }

        private void Machines_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && _viewModel.OKCommand.CanExecute(null))
            {
                _viewModel.IsEnterKeyPressed = true;
                _viewModel.OKCommand.Execute(null);
            }
        }
    }
}
