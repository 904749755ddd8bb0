/*
 * Reloads the resources page at most once, when the server reports new content for that tab. The
 * constructor resolves its collaborators from the container and subscribes to the notification
 * routine, then asks it to check the resources page. Subscribing first lets an update raised
 * during that call reach the handler. The handler unsubscribes itself on its first call, so this
 * instance ignores every later update.
 */
using DraroNex.Helper;
using DraroNex.Interfaces.Models;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Interfaces.Views;
using DraroNex.Models;

namespace DraroNex.ViewModels
{
    public class ResourcesViewModel
    {
        #region Private Member Variables

        private IDashboardViewModel _dashboardViewModel;
        private INotificationRoutine _notificationRoutine;
        private IResourcesView _resourcesView;

        #endregion

        #region Constructor
        public ResourcesViewModel()
        {
            _dashboardViewModel = MelretroAppContainer.ResolveInstance(typeof(IDashboardViewModel)) as IDashboardViewModel;
            _notificationRoutine = MelretroAppContainer.ResolveInstance(typeof(INotificationRoutine)) as INotificationRoutine;
            _resourcesView = MelretroAppContainer.ResolveInstance(typeof(IResourcesView)) as IResourcesView;
            BeginNotificationUpdateProcess();
        }

        #endregion


        #region Private Methods

        private void BeginNotificationUpdateProcess()
        {
            if (_notificationRoutine != null)
            {
                _notificationRoutine.OnUpdateReceived += _notificationRoutine_OnUpdateReceived;
                _notificationRoutine.CheckServerDataStatus(DynamicServerPageKeysEnum.ResourcesPage);
            }
        }

        private void _notificationRoutine_OnUpdateReceived(bool showNotification, bool isFirstRun, MainTabs notifyTo)
        {
            _notificationRoutine.OnUpdateReceived -= _notificationRoutine_OnUpdateReceived;
            // A first-run update, one without a notification or one for another tab only ends the
            // subscription; the page reloads only for a later Resources notification.
            if (!isFirstRun)
            {
                if (showNotification)
                {
                    if (notifyTo == MainTabs.Resources)
                    {
                        _resourcesView.ReloadPage();
                    }
                }
            }
        }

        #endregion
    }
}
