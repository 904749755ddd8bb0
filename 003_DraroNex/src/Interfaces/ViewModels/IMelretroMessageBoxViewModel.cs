/*
 * Defines a message box view model: message text, icon path and button layout, positive and close
 * commands, and a read-only IsPositive result.
 */
using DraroNex.Models;
using System.Windows.Input;

namespace DraroNex.Interfaces.ViewModels
{
    public interface IMelretroMessageBoxViewModel
    {
        string Message { get; set; }
        string IconPath { get; set; }
        MelretroMessageBoxButtonCaption ButtonCaption { get; set; }

        ICommand PositiveCommand { get; }
        ICommand CloseCommand { get; }

        bool IsPositive { get; } 
    }
}
