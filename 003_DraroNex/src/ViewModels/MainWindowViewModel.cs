/*
 * Drives the main window's tab navigation, its window buttons and the "new content" badge flags
 * for the level-up, resources and more-free-tools tabs. Navigation and window commands all go
 * through one IMainWindowView handler, which is resolved lazily from the container and then
 * cached. The constructor subscribes to the notification routine for the lifetime of the view
 * model. Each update recomputes the badges from the clicked flags kept on the shared
 * HostInformation instance. The maximize button alternates between two states, and the view
 * supplies the image path to show next.
 */
using DraroNex.Helper;
using DraroNex.Interfaces.Models;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Interfaces.Views;
using DraroNex.Models;
using System.Windows.Input;
using DraroNex.Properties;
using System.Timers;

namespace DraroNex.ViewModels
{
    public class MainWindowViewModel : ViewModelBase, Interfaces.ViewModels.IMainWindowViewModel
    {
        #region Private Member Variables

        private INotificationRoutine _notificationRoutine;
        private IMainWindowView _mainWindowViewHandler;

        /// <summary>
        /// Bound badge flags; true means the tab's badge shows.
        /// </summary>
        private bool _levelUpNotification;
        private bool _resourcesNotification;
        private bool _moreFreeToolsNotification;

        private ICommand _dashBoardCommand;
        private ICommand _levelUpCommand;
        private ICommand _resourcesCommand;
        private ICommand _moreFreeToolsCommand;
        private ICommand _minimizeCommand;
        private ICommand _maximizeCommand;
        private ICommand _exitCommand;

        /// <summary>
        /// False before the first maximize click and flipped after each click.
        /// </summary>
        private bool _isRestore;
        private string _maxButtonImagePath;
        #endregion

        #region Constructor

        public MainWindowViewModel()
        {
            _notificationRoutine = MelretroAppContainer.ResolveInstance(typeof(INotificationRoutine)) as INotificationRoutine;
            if (_notificationRoutine != null)
            {
                _notificationRoutine.OnUpdateReceived += _notificationRoutine_OnUpdateReceived;
            }
            // Image shown before any maximize click; later values come from the view.
            MaxButtonImagePath = "../Assets/Maximize-Melretro.png";
        }

        #endregion
        #region Public Properties

        public string MaxButtonImagePath
        {
            get { return _maxButtonImagePath; }
            set
            {
                _maxButtonImagePath = value;
                NotifyPropertyChanged("MaxButtonImagePath");
            }
        }

        public bool LevelUpNotification
        {
            get { return _levelUpNotification; }
            set
            {
                _levelUpNotification = value;
                NotifyPropertyChanged("LevelUpNotification");
            }
        }

        public bool ResourcesNotification
        {
            get { return _resourcesNotification; }
            set
            {
                _resourcesNotification = value;
                NotifyPropertyChanged("ResourcesNotification");
            }
        }

        public bool MoreFreeToolsNotification
        {
            get { return _moreFreeToolsNotification; }
            set
            {
                _moreFreeToolsNotification = value;
                NotifyPropertyChanged("MoreFreeToolsNotification");
            }
        }

        #endregion

        #region Commands

        public ICommand DashBoardCommand
        {
            // Each tab command ignores its parameter and asks the view to show one fixed tab.
            get { return _dashBoardCommand ?? (_dashBoardCommand = new RelayCommand(x => NotifyUI(MainTabs.Dashboard))); }
        }

        public ICommand LevelUpCommand
        {
            get { return _levelUpCommand ?? (_levelUpCommand = new RelayCommand((x) => NotifyUI(MainTabs.LevelUp))); }
        }

        public ICommand ResourcesCommand
        {
            get { return _resourcesCommand ?? (_resourcesCommand = new RelayCommand(x => NotifyUI(MainTabs.Resources))); }
        }

        public ICommand MoreFreeToolsCommand
        {
            get { return _moreFreeToolsCommand ?? (_moreFreeToolsCommand = new RelayCommand(x => NotifyUI(MainTabs.MoreFreeTools))); }
        }

        public ICommand MinimizeCommand
        {
            get { return _minimizeCommand ?? (_minimizeCommand = new RelayCommand(MinimizeWindow)); }
        }

        public ICommand MaximizeCommand
        {
            get { return _maximizeCommand ?? (_maximizeCommand = new RelayCommand(MaximizeWindow)); }
        }

        public ICommand ExitCommand
        {
            get { return _exitCommand ?? (_exitCommand = new RelayCommand(ExitWindow)); }
        }
        #endregion


        #region Private Methods


        private void MinimizeWindow(object obj)
        {
            if (_mainWindowViewHandler == null)
            {
                _mainWindowViewHandler = MelretroAppContainer.ResolveInstance(typeof(IMainWindowView)) as IMainWindowView;
            }

            _mainWindowViewHandler.MinimizeWindow();
        }

        private void MaximizeWindow(object obj)
        {
            if (_mainWindowViewHandler == null)
            {
                _mainWindowViewHandler = MelretroAppContainer.ResolveInstance(typeof(IMainWindowView)) as IMainWindowView;
            }

            // The view receives the current state and returns the next button image. For example,
            // the first click passes false and sets _isRestore to true, so the second click passes
            // true, and the two alternate from then on.
            MaxButtonImagePath = _mainWindowViewHandler.MaximizeWindow(_isRestore);
            _isRestore = !_isRestore;
        }

        private void ExitWindow(object obj)
        {
            if (_mainWindowViewHandler == null)
            {
                _mainWindowViewHandler = MelretroAppContainer.ResolveInstance(typeof(IMainWindowView)) as IMainWindowView;
            }

            _mainWindowViewHandler.ExitWindow();
        }

        private void NotifyUI(MainTabs mainTab)
        {
            if (_mainWindowViewHandler == null)
            {
                _mainWindowViewHandler = MelretroAppContainer.ResolveInstance(typeof(IMainWindowView)) as IMainWindowView;
            }
            // Unlike the window buttons, tab navigation is skipped silently when no view can be
            // resolved.
            if (_mainWindowViewHandler != null)
            {
                _mainWindowViewHandler.ShowTab(mainTab);
            }
        }

        void _notificationRoutine_OnUpdateReceived(bool showNotification, bool isFirstRun, MainTabs notifyTo)
        {
            // Resolved on each update, so the clicked flags read here are the ones current at that
            // moment.
            HostInformation hostInformation = MelretroAppContainer.ResolveInstance(typeof(HostInformation)) as HostInformation;
            // A first run turns every badge on and clears all three clicked flags, so every tab
            // starts as unvisited.
            if (isFirstRun)
            {
                LevelUpNotification = true;
                ResourcesNotification = true;
                MoreFreeToolsNotification = true;
                hostInformation.IsLevelUpClicked = false;
                hostInformation.IsMoreFreeToolsClicked = false;
                hostInformation.IsResourceesClicked = false;
            }
            else
            {
                // With a notification, only the targeted tab's badge is recomputed, and a
                // Dashboard target changes nothing. Example: notifyTo Resources with
                // IsResourceesClicked true turns the Resources badge off.
                if (showNotification)
                {
                    if (notifyTo == MainTabs.LevelUp)
                    {
                        LevelUpNotification = !hostInformation.IsLevelUpClicked;
                    }
                    else if (notifyTo == MainTabs.Resources)
                    {
                        ResourcesNotification = hostInformation != null ? !hostInformation.IsResourceesClicked : false;
                    }
                    else if (notifyTo == MainTabs.MoreFreeTools)
                    {
                        MoreFreeToolsNotification = hostInformation != null ? !hostInformation.IsMoreFreeToolsClicked : false;
                    }
                }
                else
                {
                    // Without a notification, all three badges are recomputed from the clicked
                    // flags; nothing changes when HostInformation cannot be resolved.
                    if (hostInformation != null)
                    {
                        LevelUpNotification = !hostInformation.IsLevelUpClicked;
                        ResourcesNotification = !hostInformation.IsResourceesClicked;
                        MoreFreeToolsNotification = !hostInformation.IsMoreFreeToolsClicked;
                    }
                }
            }
        }

        #endregion
    }
}
