/*
 * Defines a search-configuration window: show returning a bool, hide, close, a cursor toggle and a
 * completion callback.
 */
namespace DraroNex.Interfaces.Views
{
    public interface IConfigureSearch
    {
        bool ShowWindow();
        void HideWindow();

        void CloseWindow();

        void SetCursor(bool isEdit);

        void SearchStringCompleted();
    }
}
