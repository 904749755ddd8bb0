/*
 * Defines the view model for a save-profile dialog: an editable profile name, a settable error
 * message for an invalid name, and save and exit commands.
 */
using System;
using System.Windows.Input;

namespace DraroNex.Interfaces.ViewModels
{
    public interface ISaveNewProfileViewModel
    {
        ICommand ExitSaveNewProfileWindowCommand
        {
            get;
        }
        ICommand SaveNewSelectedProfileCommand
        {
            get;
        }
        String ProfileName
        {
            get;
            set;
        }
        string InvalidProfileNameErrorMessage
        {
            get;
            set;
        }
    }
}
