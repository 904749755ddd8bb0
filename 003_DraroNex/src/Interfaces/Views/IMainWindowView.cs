/*
 * Defines the main window: switching tabs by MainTabs, show, exit, minimize, and a maximize call
 * taking a restore flag and returning a string.
 */
using DraroNex.Models;

namespace DraroNex.Interfaces.Views
{
    public interface IMainWindowView
    {
        void ShowTab(MainTabs maintab);
        void ShowWindow();
        void ExitWindow();
        void MinimizeWindow();
        string MaximizeWindow(bool isRestore);
    }
}
