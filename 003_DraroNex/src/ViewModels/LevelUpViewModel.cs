/*
 * Reloads the level-up page at most once, in answer to a server update aimed at that tab. The
 * constructor resolves its collaborators from the container and subscribes to the notification
 * routine. Only then does it ask the routine to check the level-up page, so an update raised
 * during that call still reaches the handler. The handler unsubscribes itself on its first call,
 * whatever the arguments, so this instance ignores every later update.
 */
using DraroNex.Helper;
using DraroNex.Interfaces.Models;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Interfaces.Views;
using DraroNex.Models;

namespace DraroNex.ViewModels
{
    public class LevelUpViewModel
    {
        #region Private Member Variables

        private IDashboardViewModel _dashboardViewModel;
        private INotificationRoutine _notificationRoutine;
        private ILevelUpView _levelUpView;

        #endregion

        #region Constructor
        public LevelUpViewModel()
        {
            _dashboardViewModel = MelretroAppContainer.ResolveInstance(typeof(IDashboardViewModel)) as IDashboardViewModel;
            _notificationRoutine = MelretroAppContainer.ResolveInstance(typeof(INotificationRoutine)) as INotificationRoutine;
            _levelUpView = MelretroAppContainer.ResolveInstance(typeof(ILevelUpView)) as ILevelUpView;
            BeginNotificationUpdateProcess();
        }

        #endregion


        #region Private Methods

        private void BeginNotificationUpdateProcess()
        {
            if (_notificationRoutine != null)
            {
                _notificationRoutine.OnUpdateReceived += _notificationRoutine_OnUpdateReceived;
                _notificationRoutine.CheckServerDataStatus(DynamicServerPageKeysEnum.LevelUpPage);
            }
        }

        private void _notificationRoutine_OnUpdateReceived(bool showNotification, bool isFirstRun, MainTabs notifyTo)
        {
            _notificationRoutine.OnUpdateReceived -= _notificationRoutine_OnUpdateReceived;
            // A first-run update, or one without a notification, ends the subscription and does
            // nothing else; only a later notification for the LevelUp tab reloads the page.
            if (!isFirstRun)
            {
                if (showNotification)
                {
                    if (notifyTo == MainTabs.LevelUp)
                    {
                        _levelUpView.ReloadPage();
                    }
                }
            }
        }

        #endregion
    }
}
