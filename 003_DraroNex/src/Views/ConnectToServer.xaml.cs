using System.Windows;
using DraroNex.Helper;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Interfaces.Views;

namespace DraroNex.Views
{
    /// <summary>
    /// The connect dialog, shown modally until a connection is made or it is cancelled.
    /// </summary>
    public partial class ConnectToServer : Window, IConnectToServer
    {
        private readonly IConnectToServerViewModel _viewModel;

        public ConnectToServer()
        {
            InitializeComponent();
            _viewModel = MelretroAppContainer.ResolveInstance(typeof(IConnectToServerViewModel)) as IConnectToServerViewModel;
            DataContext = _viewModel;
            // The close box of a shown window cancels it: the window is hidden, to be shown again.
            Closing += (sender, e) => { if (IsVisible) { e.Cancel = true; _viewModel.CancelCommand.Execute(null); } };
        }

        public bool IsConnectToServerLaunched => IsVisible;

        public void ShowWindow()
        {
            ShowDialog();
        }

        public void HideWindow()
        {
            Hide();
        }

        public void CloseWindow()
        {
            Close();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _viewModel.Password = passwordBox.Password;
        }
    }
}
