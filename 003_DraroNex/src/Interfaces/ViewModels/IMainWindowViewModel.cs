/*
 * Defines the main window's view model: one command and one notification flag per tab, commands to
 * minimize, maximize and exit the window, and a settable image path for the maximize button.
 */
using System.Windows.Input;

namespace DraroNex.Interfaces.ViewModels
{
    public interface IMainWindowViewModel
    {
        bool LevelUpNotification { get; set; }
        bool ResourcesNotification { get; set; }
        bool MoreFreeToolsNotification { get; set; }

        ICommand DashBoardCommand { get; }
        ICommand LevelUpCommand { get; }
        ICommand ResourcesCommand { get; }
        ICommand MoreFreeToolsCommand { get; }

        string MaxButtonImagePath { get; set; }
        ICommand MinimizeCommand { get; }
        ICommand MaximizeCommand { get; }
        ICommand ExitCommand { get; }
    }
}
