/*
 * Defines an export-report window with show, hide and close, none of which returns a value.
 */
namespace DraroNex.Interfaces.Views
{
    public interface IExportReport
    {
        void ShowWindow();
        void HideWindow();

        void CloseWindow();
    }
}
