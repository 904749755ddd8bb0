using DraroNex.Helper;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Interfaces.Views;

namespace DraroNex.Views
{
    /// <summary>
    /// Lists the user's profiles and returns the one to delete; after a restore of the defaults, the
    /// master profile; null when nothing is to be deleted.
    /// </summary>
    public partial class DeleteProfile : DialogWindow, IDeleteProfile
    {
        private readonly IDeleteProfileViewModel _viewModel;

        public DeleteProfile()
        {
            InitializeComponent();
            _viewModel = MelretroAppContainer.ResolveInstance(typeof(IDeleteProfileViewModel)) as IDeleteProfileViewModel;
            DataContext = _viewModel;
            CancelOnClose(_viewModel.ExitDeleteProfileWindowCommand);
        }

        public Profile ShowWindow()
        {
            _viewModel.InitData();
            ShowDialog();
            return _viewModel.SelectedProfile;
        }
    }
}
