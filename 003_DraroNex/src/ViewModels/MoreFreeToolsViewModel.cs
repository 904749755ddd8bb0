/*
 * Reloads the more-free-tools page at most once, when the server reports new content for that tab.
 * The constructor resolves its collaborators from the container and subscribes to the notification
 * routine, then asks it to check the more-free-tools page. Subscribing first lets an update raised
 * during that call reach the handler. The handler removes itself on its first call, so this
 * instance ignores any later update.
 */
using DraroNex.Helper;
using DraroNex.Interfaces.Models;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Interfaces.Views;
using DraroNex.Models;

namespace DraroNex.ViewModels
{
    public class MoreFreeToolsViewModel
    {
        #region Private Member Variables

        private IDashboardViewModel _dashboardViewModel;
        private INotificationRoutine _notificationRoutine;
        private IMoreFreeToolsView _moreFreeToolsView;

        #endregion

        #region Constructor
        public MoreFreeToolsViewModel()
        {
            _dashboardViewModel = MelretroAppContainer.ResolveInstance(typeof(IDashboardViewModel)) as IDashboardViewModel;
            _notificationRoutine = MelretroAppContainer.ResolveInstance(typeof(INotificationRoutine)) as INotificationRoutine;
            _moreFreeToolsView = MelretroAppContainer.ResolveInstance(typeof(IMoreFreeToolsView)) as IMoreFreeToolsView;
            BeginNotificationUpdateProcess();
        }

        #endregion


        #region Private Methods

        private void BeginNotificationUpdateProcess()
        {
            if(_notificationRoutine != null)
            {
                _notificationRoutine.OnUpdateReceived+=_notificationRoutine_OnUpdateReceived;
                _notificationRoutine.CheckServerDataStatus(DynamicServerPageKeysEnum.MoreFreeToolsPage);
            }
        }

        private void _notificationRoutine_OnUpdateReceived(bool showNotification, bool isFirstRun, MainTabs notifyTo)
        {
            _notificationRoutine.OnUpdateReceived -= _notificationRoutine_OnUpdateReceived;
            // A first-run update, an update without a notification or one aimed at another tab
            // ends the subscription without reloading the page.
            if (!isFirstRun)
            {
                if (showNotification)
                {
                    if (notifyTo == MainTabs.MoreFreeTools)
                    {
                        _moreFreeToolsView.ReloadPage();
                    }
                }
            }
        }

        #endregion
    }
}
