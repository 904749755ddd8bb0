/*
 * Code-behind for the dashboard tab. It binds to the container's dashboard view model, shows the
 * busy overlay between that model's begin and end events, and starts and stops the "found"
 * storyboard. Every UI change goes through Dispatcher.Invoke, so these members can be called from
 * worker threads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DraroNex.Helper;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Interfaces.Views;

namespace DraroNex.Views
{
    /// <summary>
    /// The dashboard tab: connect, pick a database and table, search, see the matches and export.
    /// </summary>
    public partial class DashboardView : UserControl, IDashboardView
    {
        public DashboardView()
        {
            InitializeComponent();
            var viewModel = MelretroAppContainer.ResolveInstance(typeof(IDashboardViewModel)) as IDashboardViewModel;
            DataContext = viewModel;
            // The view model may raise these events off the UI thread, so the overlay's visibility
            // is set through the dispatcher.
            viewModel.OnBeginProcess += () => Dispatcher.Invoke(() => busy.Visibility = Visibility.Visible);
            viewModel.OnEndProcess += () => Dispatcher.Invoke(() => busy.Visibility = Visibility.Collapsed);
        }

        public bool MakeVisible
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public void ResetAll()
        {
            Dispatcher.Invoke(() =>
            {
                ((Storyboard)FindResource("FoundStoryboard")).Stop(this);
                busy.Visibility = Visibility.Collapsed;
            });
        }

        public void StartStoryboard()
        {
            Dispatcher.Invoke(() => ((Storyboard)FindResource("FoundStoryboard")).Begin(this, true));
        }

        public void SearchCompleted()
        {
            // Makes WPF query every command's CanExecute again, so buttons that depend on the
            // search result update without further user input.
            Dispatcher.Invoke(CommandManager.InvalidateRequerySuggested);
        }

        public void SummarySearchCompleted()
        {
            Dispatcher.Invoke(CommandManager.InvalidateRequerySuggested);
        }
    }
}
