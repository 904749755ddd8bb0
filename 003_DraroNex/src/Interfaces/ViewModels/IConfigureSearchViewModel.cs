/*
 * Contract for the view model of a search configuration window. It exposes commands to open, save,
 * save as new or delete a profile, to add, edit, save or delete a search string, to discard
 * changes, to select all, and to cancel, close or exit the window. It also exposes bindable state
 * for the string list, the selected string, the editor fields, the current profile name and an
 * error message for an invalid definition.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using DraroNex.Helper;

namespace DraroNex.Interfaces.ViewModels
{
    /// <summary>
    /// Configure Search View Model Interface.
    /// </summary>
    public interface IConfigureSearchViewModel
    {
        ICommand ExitConfigureSearchWindowCommand { get; }
        ICommand LaunchOpenProfileCommand { get; }
        ICommand LaunchDeleteProfileCommand { get; }
        ICommand LaunchSaveNewProfileCommand { get; }
        ICommand CancelConfigureSearchWindowCommand { get; }
        ICommand CloseConfigureSearchWindowCommand { get; }
        ICommand SaveProfileCommand { get; }
        ICommand EditStringCommand { get; }
        ICommand NewStringCommand { get; }
        ICommand DeleteStringCommand { get; }
        ICommand SaveStringCommand { get; }
        ICommand DiscardCommand { get; }
        ICommand SelectAllCommand { get; }

        /// <summary>
        /// SearchStrings has a setter as well as a getter, so the whole collection can be replaced,
        /// not only edited in place; a binding must follow the property rather than keep the old
        /// collection.
        /// </summary>
        ObservableCollection<SearchStringSetting> SearchStrings { get; set; }
        SearchStringSetting SearchStringSelected { get; set; }
        bool ToggleSelection { get; set; }

        void InitData();
        string CurrentProfileName { get; set; }
        bool ShowEditor { get; set; }
        string Category { get; set; }
        string SearchStringName { get; set; }
        string Definition { get; set; }
        bool IsSelected { get; set; }
        bool IsAddString { get; set; }
        bool IsSaveProfileActive { get; set; }
        string InvalidDefinitionErrorMessage { get; set; }
        bool CheckActiveProfileStatus();
        System.Collections.Generic.List<string> AutoCompleteCategories { get; set; }
        
    }
}
