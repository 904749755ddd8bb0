/*
 * Defines an open-profile window: ShowWindow takes a profile name and returns a Profile; it also
 * has hide and close.
 */
using DraroNex.Helper;

namespace DraroNex.Interfaces.Views
{
    public interface IOpenProfile
    {
        Profile ShowWindow(string selectedProfileName);
        void HideWindow();
        void CloseWindow();
    }
}
