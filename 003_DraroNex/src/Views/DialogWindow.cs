using System.Windows;
using System.Windows.Input;

namespace DraroNex.Views
{
    /// <summary>
    /// A modal window that is hidden when done, to be shown again; the close box of a shown window
    /// runs its cancel command instead of closing it.
    /// </summary>
    public class DialogWindow : Window
    {
        protected void CancelOnClose(ICommand cancelCommand)
        {
            Closing += (sender, e) =>
            {
                if (IsVisible)
                {
                    e.Cancel = true;
                    cancelCommand.Execute(null);
                }
            };
        }

        public void HideWindow()
        {
            Hide();
        }

        public virtual void CloseWindow()
        {
            Close();
        }
    }
}
