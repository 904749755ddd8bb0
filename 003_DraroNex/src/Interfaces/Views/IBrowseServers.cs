/*
 * Defines a server-browsing dialog whose show call returns a string.
 */
namespace DraroNex.Interfaces.Views
{
    public interface IBrowseServers
    {
        string ShowBrowseServers();
        void HideDialog();

        void ProcessCompleted();
    }
}
