using System;
using System.Windows.Threading;
using DraroNex.Helper;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Interfaces.Views;

namespace DraroNex.Views
{
    /// <summary>
    /// The search strings of the active profile and the profile commands, shown modally.
    /// </summary>
    public partial class ConfigureSearch : DialogWindow, IConfigureSearch
    {
        private readonly IConfigureSearchViewModel _viewModel;
        private bool _isConfirmed;

        public ConfigureSearch()
        {
            InitializeComponent();
            _viewModel = MelretroAppContainer.ResolveInstance(typeof(IConfigureSearchViewModel)) as IConfigureSearchViewModel;
            DataContext = _viewModel;
            CancelOnClose(_viewModel.ExitConfigureSearchWindowCommand);
        }

        /// <summary>
        /// True when the window was closed with Close, false when it was cancelled.
        /// </summary>
        public bool ShowWindow()
        {
            _viewModel.InitData();
            _isConfirmed = false;
            ShowDialog();
            return _isConfirmed;
        }

        /// <summary>
        /// Ends the dialog with a confirmed result.
        /// </summary>
        public override void CloseWindow()
        {
            _isConfirmed = true;
            Hide();
        }

        /// <summary>
        /// Puts the cursor in the name of a new string, or in the definition of an edited one.
        /// </summary>
        public void SetCursor(bool isEdit)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() => (isEdit ? definitionBox : nameBox).Focus()));
        }

        public void SearchStringCompleted()
        {
            searchStringsGrid.Items.Refresh();
            if (_viewModel.SearchStringSelected != null)
                searchStringsGrid.ScrollIntoView(_viewModel.SearchStringSelected);
        }
    }
}
