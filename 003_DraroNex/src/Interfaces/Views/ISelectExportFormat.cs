/*
 * Defines an export-format window: ShowWindow takes a default file name, returns a bool and passes
 * back a file name via out.
 */
namespace DraroNex.Interfaces.Views
{
    public interface ISelectExportFormat
    {
        bool ShowWindow(out string fileName, string exportReportDefaultFileName);

        void HideWindow();
        void CloseWindow();
    }
}
