/*
 * Modal dialog that asks for a new profile name through a view model from the container. It
 * returns whatever ProfileName holds once the dialog has closed.
 */
using DraroNex.Helper;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Interfaces.Views;

namespace DraroNex.Views
{
    /// <summary>
    /// Asks for a new profile's name, checked as it is typed; empty when cancelled.
    /// </summary>
    public partial class SaveNewProfile : DialogWindow, ISaveNewProfile
    {
        private readonly ISaveNewProfileViewModel _viewModel;

        public SaveNewProfile()
        {
            InitializeComponent();
            _viewModel = MelretroAppContainer.ResolveInstance(typeof(ISaveNewProfileViewModel)) as ISaveNewProfileViewModel;
            DataContext = _viewModel;
            CancelOnClose(_viewModel.ExitSaveNewProfileWindowCommand);
        }

        public string ShowWindow()
        {
            // Clears any name left from an earlier showing of this window.
            _viewModel.ProfileName = string.Empty;
            // Focus is set before ShowDialog, which does not return until the window closes.
            nameBox.Focus();
            ShowDialog();
            return _viewModel.ProfileName;
        }
    }
}
