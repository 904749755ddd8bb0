/*
 * Code-behind for the connect dialog. It binds to a view model from the container and copies the
 * password by hand in both directions, because WPF's PasswordBox.Password is not a dependency
 * property and cannot be bound.
 */
using System.Windows;
using DraroNex.Helper;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Interfaces.Views;

namespace DraroNex.Views
{
    /// <summary>
    /// The connect dialog, shown modally until a connection is made or it is cancelled.
    /// </summary>
    public partial class ConnectToServer : DialogWindow, IConnectToServer
    {
        private readonly IConnectToServerViewModel _viewModel;

        public ConnectToServer()
        {
            InitializeComponent();
            _viewModel = MelretroAppContainer.ResolveInstance(typeof(IConnectToServerViewModel)) as IConnectToServerViewModel;
            DataContext = _viewModel;
            // Fills the box with any password the view model already holds; passwordBox exists
            // only after InitializeComponent has run.
            passwordBox.Password = _viewModel.Password;
            CancelOnClose(_viewModel.CancelCommand);
        }

        /// <summary>
        /// Is true only while the dialog is on screen; ShowWindow blocks until it closes.
        /// </summary>
        public bool IsConnectToServerLaunched => IsVisible;

        public void ShowWindow()
        {
            ShowDialog();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            _viewModel.Password = passwordBox.Password;
        }
    }
}
