/*
 * The program's own modal message box. It binds to a view model from the container, fills in the
 * message, the icon path and the button captions, and blocks in ShowDialog until the user closes
 * it. Then it returns the view model's IsPositive. Calls from worker threads are re-run on the UI
 * thread.
 */
using System.Windows;
using DraroNex.Helper;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Interfaces.Views;
using DraroNex.Models;

namespace DraroNex.Views
{
    /// <summary>
    /// The program's modal message box: a message, an icon and a pair of buttons.
    /// </summary>
    public partial class MelretroMessageBox : DialogWindow, IMelretroMessageBox
    {
        private readonly IMelretroMessageBoxViewModel _viewModel;

        public MelretroMessageBox()
        {
            InitializeComponent();
            _viewModel = MelretroAppContainer.ResolveInstance(typeof(IMelretroMessageBoxViewModel)) as IMelretroMessageBoxViewModel;
            DataContext = _viewModel;
            CancelOnClose(_viewModel.CloseCommand);
        }

        public void ShowWindow(string message, MelretroMessageBoxIcon icon)
        {
            ShowWindow(message, icon, MelretroMessageBoxButtonCaption.OK);
        }

        /// <summary>
        /// Shows the message modally, on the UI thread when called from another, and tells whether
        /// the positive button closed it.
        /// </summary>
        public bool ShowWindow(string message, MelretroMessageBoxIcon icon, MelretroMessageBoxButtonCaption buttonCaption)
        {
            // On another thread the same method runs again through the dispatcher, and its answer
            // is passed back to the caller.
            if (!Dispatcher.CheckAccess())
                return Dispatcher.Invoke(() => ShowWindow(message, icon, buttonCaption));

            _viewModel.Message = message;
            // The enum member's name becomes the file name, so a member named Info gives
            // "../Assets/MessageBox-Info.png".
            _viewModel.IconPath = string.Format("../Assets/MessageBox-{0}.png", icon);
            _viewModel.ButtonCaption = buttonCaption;
            // OK, and any caption not tested here, gets a single OK button.
            string[] captions = buttonCaption == MelretroMessageBoxButtonCaption.OKCancel ? new[] { "OK", "Cancel" }
                : buttonCaption == MelretroMessageBoxButtonCaption.DeleteIgnore ? new[] { "Delete", "Ignore" }
                : buttonCaption == MelretroMessageBoxButtonCaption.YesNo ? new[] { "Yes", "No" }
                : new[] { "OK" };
            positiveButton.Content = captions[0];
            // With one caption the negative button is emptied and collapsed, so only the positive
            // button shows.
            negativeButton.Content = captions.Length > 1 ? captions[1] : null;
            negativeButton.Visibility = captions.Length > 1 ? Visibility.Visible : Visibility.Collapsed;
            ShowDialog();
            // ShowDialog returns only after the window has closed, so this reads the choice the
            // user made.
            return _viewModel.IsPositive;
        }
    }
}
