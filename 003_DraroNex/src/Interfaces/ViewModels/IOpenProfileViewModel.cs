/*
 * Defines the view model for an open-profile dialog. It has the same Profiles, SelectedProfile and
 * SelectedProfileName members as the delete dialog, but with open and exit commands.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using DraroNex.Helper;

namespace DraroNex.Interfaces.ViewModels
{
    public interface IOpenProfileViewModel
    {
        ICommand ExitOpenProfileWindowCommand {
            get;
        }
        ICommand OpenSelectedProfileCommand
        {
            get;
        }

        ObservableCollection<Profile> Profiles
        {
            get;
            set;
        }
        Profile SelectedProfile
        {
            get;
            set;
        }
        string SelectedProfileName
        {
            get;
            set;
        }
        /// <summary>
        /// Unlike the delete dialog's parameterless InitData, this one takes a selected profile
        /// name as a string.
        /// </summary>
        void InitData(string selectedProfileName);
    }
}
