/*
 * Defines the view model for a profile-deletion dialog. It holds a bindable Profiles collection
 * with the chosen Profile and its name. It has commands to delete the selection, restore default
 * settings or exit, and a parameterless InitData.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using DraroNex.Helper;

namespace DraroNex.Interfaces.ViewModels
{
    public interface IDeleteProfileViewModel
    {
        ICommand ExitDeleteProfileWindowCommand
        {
            get;
        }
        ICommand DeleteSelectedProfileCommand
        {
            get;
        }
        ICommand RestoreDefaultSettingsCommand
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
        void InitData();
    }
}
