/*
 * Dialog that loads the profile list into its view model, shows it modally and returns the view
 * model's SelectedProfile once the dialog is closed.
 */
using DraroNex.Helper;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Interfaces.Views;

namespace DraroNex.Views
{
    /// <summary>
    /// Lists the user's profiles and returns the one to open, or null.
    /// </summary>
    public partial class OpenProfile : DialogWindow, IOpenProfile
    {
        private readonly IOpenProfileViewModel _viewModel;

        public OpenProfile()
        {
            InitializeComponent();
            _viewModel = MelretroAppContainer.ResolveInstance(typeof(IOpenProfileViewModel)) as IOpenProfileViewModel;
            DataContext = _viewModel;
            CancelOnClose(_viewModel.ExitOpenProfileWindowCommand);
        }

        public Profile ShowWindow(string selectedProfileName)
        {
            // InitData runs before ShowDialog, because ShowDialog blocks until the window closes
            // and the list must already be filled.
            _viewModel.InitData(selectedProfileName);
            ShowDialog();
            // Read after the dialog has closed.
            return _viewModel.SelectedProfile;
        }
    }
}
