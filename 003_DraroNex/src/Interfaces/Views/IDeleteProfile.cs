/*
 * Defines a delete-profile window whose ShowWindow returns a Profile, alongside hide and close.
 */
using DraroNex.Helper;

namespace DraroNex.Interfaces.Views
{
    public interface IDeleteProfile
    {
        Profile ShowWindow();
        void HideWindow();
        void CloseWindow();
    }
}
