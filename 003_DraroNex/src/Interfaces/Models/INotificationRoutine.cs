using DraroNex.Models;

namespace DraroNex.Interfaces.Models
{
    /// <summary>
    /// Notification Routine to get the notification update.
    /// </summary>
    /// <param name="showNotification">True, to show notification.</param>
    /// <param name="isFirstRun">True, For the first time.</param>
    /// <param name="notifyTo">Requested Tab.</param>
    public delegate void NotifyUpdate(bool showNotification, bool isFirstRun, MainTabs notifyTo);

    public interface INotificationRoutine
    {
        /// <summary>
        /// Raised with a flag for showing the notification, a first-run flag and the tab that
        /// should be marked.
        /// </summary>
        event NotifyUpdate OnUpdateReceived;
        /// <summary>
        /// The key selects which server page status to check.
        /// </summary>
        void CheckServerDataStatus(DynamicServerPageKeysEnum key);
    }
}
