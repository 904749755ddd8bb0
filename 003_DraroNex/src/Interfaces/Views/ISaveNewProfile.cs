/*
 * Defines a save-new-profile window whose ShowWindow returns a string, plus hide and close.
 */
namespace DraroNex.Interfaces.Views
{
    public interface ISaveNewProfile
    {
        string ShowWindow();
        void HideWindow();
        void CloseWindow();
    }
}
