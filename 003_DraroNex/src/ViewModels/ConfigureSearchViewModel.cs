/*
 * Backs the window that edits search strings and manages profiles. InitData fills the list from
 * the master list of all strings and marks those of the active profile as selected. It hooks each
 * string's PropertyChanged, so any selection change sets IsSaveProfileActive, which gates the save
 * prompt and the Save command. An editor with separate fields adds or changes a string, and
 * deletions reach every profile. Profile commands open dialogs resolved from the container, change
 * the active profile, save, and call InitData again to rebuild the list. The window is hidden
 * rather than closed, so the same instance is reused.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using DraroNex.Helper;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Interfaces.Views;
using DraroNex.Models;

namespace DraroNex.ViewModels
{
    /// <summary>
    /// Edits the search strings of the active profile and manages the profiles: open, save, save as
    /// new, delete and restore the defaults.
    /// </summary>
    public class ConfigureSearchViewModel : ViewModelBase, IConfigureSearchViewModel
    {
        /// <summary>
        /// Shown as the profile name while no profile, or the master of all strings, is active.
        /// </summary>
        private const string NoneSelected = "None Selected";

        private ICommand _exitConfigureSearchWindowCommand;
        private ICommand _launchOpenProfileCommand;
        private ICommand _launchDeleteProfileCommand;
        private ICommand _launchSaveNewProfileCommand;
        private ICommand _cancelConfigureSearchWindowCommand;
        private ICommand _closeConfigureSearchWindowCommand;
        private ICommand _saveProfileCommand;
        private ICommand _editStringCommand;
        private ICommand _newStringCommand;
        private ICommand _deleteStringCommand;
        private ICommand _saveStringCommand;
        private ICommand _discardCommand;
        private ICommand _selectAllCommand;
        private ObservableCollection<SearchStringSetting> _searchStrings;
        private SearchStringSetting _searchStringSelected;
        private bool _toggleSelection;
        private string _currentProfileName;
        private bool _showEditor;
        private string _category;
        private string _searchStringName;
        private string _definition;
        private bool _isSelected;
        private bool _isAddString;
        private bool _isSaveProfileActive;
        private string _invalidDefinitionErrorMessage;
        private List<string> _autoCompleteCategories;

        #region Commands

        /// <summary>
        /// The Exit and Cancel commands both go through LeaveWindow, so both may ask to save.
        /// </summary>
        public ICommand ExitConfigureSearchWindowCommand => _exitConfigureSearchWindowCommand ?? (_exitConfigureSearchWindowCommand = new RelayCommand(x => LeaveWindow()));

        public ICommand CancelConfigureSearchWindowCommand => _cancelConfigureSearchWindowCommand ?? (_cancelConfigureSearchWindowCommand = new RelayCommand(x => LeaveWindow()));

        /// <summary>
        /// Closes through the view directly and never asks to save.
        /// </summary>
        public ICommand CloseConfigureSearchWindowCommand => _closeConfigureSearchWindowCommand ?? (_closeConfigureSearchWindowCommand = new RelayCommand(x => View.CloseWindow()));

        public ICommand LaunchOpenProfileCommand => _launchOpenProfileCommand ?? (_launchOpenProfileCommand = new RelayCommand(x => OpenProfile()));

        public ICommand LaunchDeleteProfileCommand => _launchDeleteProfileCommand ?? (_launchDeleteProfileCommand = new RelayCommand(x => DeleteProfile()));

        /// <summary>
        /// Disabled until at least one string is selected, because a profile is made only from the
        /// selected strings.
        /// </summary>
        public ICommand LaunchSaveNewProfileCommand => _launchSaveNewProfileCommand ?? (_launchSaveNewProfileCommand = new RelayCommand(x => SaveNewProfile(), x => IsAnyStringSelected));

        /// <summary>
        /// Enabled only with unsaved changes and at least one string selected.
        /// </summary>
        public ICommand SaveProfileCommand => _saveProfileCommand ?? (_saveProfileCommand = new RelayCommand(x => SaveProfile(), x => IsSaveProfileActive && IsAnyStringSelected));

        /// <summary>
        /// A null string opens the editor empty, in add mode.
        /// </summary>
        public ICommand NewStringCommand => _newStringCommand ?? (_newStringCommand = new RelayCommand(x => OpenEditor(null)));

        public ICommand EditStringCommand => _editStringCommand ?? (_editStringCommand = new RelayCommand(x => OpenEditor(SearchStringSelected), x => SearchStringSelected != null));

        public ICommand DeleteStringCommand => _deleteStringCommand ?? (_deleteStringCommand = new RelayCommand(x => DeleteString(), x => SearchStringSelected != null));

        public ICommand SaveStringCommand => _saveStringCommand ?? (_saveStringCommand = new RelayCommand(x => SaveString()));

        /// <summary>
        /// Only hides the editor; the list and the strings are left unchanged.
        /// </summary>
        public ICommand DiscardCommand => _discardCommand ?? (_discardCommand = new RelayCommand(x => ShowEditor = false));

        /// <summary>
        /// Always selects every string; clearing the selection needs ToggleSelection to be set
        /// false from the view.
        /// </summary>
        public ICommand SelectAllCommand => _selectAllCommand ?? (_selectAllCommand = new RelayCommand(x => ToggleSelection = true));

        #endregion

        #region Properties

        public ObservableCollection<SearchStringSetting> SearchStrings
        {
            get { return _searchStrings; }
            set { _searchStrings = value; NotifyPropertyChanged("SearchStrings"); }
        }

        public SearchStringSetting SearchStringSelected
        {
            get { return _searchStringSelected; }
            set { _searchStringSelected = value; NotifyPropertyChanged("SearchStringSelected"); }
        }

        /// <summary>
        /// Setting it selects or clears every string.
        /// </summary>
        public bool ToggleSelection
        {
            get { return _toggleSelection; }
            set
            {
                _toggleSelection = value;
                NotifyPropertyChanged("ToggleSelection");
                // Needs InitData to have filled SearchStrings. Each IsSelected change raises
                // SearchString_PropertyChanged, so toggling marks the profile as changed.
                foreach (SearchStringSetting searchString in SearchStrings)
                    searchString.IsSelected = value;
            }
        }

        public string CurrentProfileName
        {
            get { return _currentProfileName; }
            set { _currentProfileName = value; NotifyPropertyChanged("CurrentProfileName"); }
        }

        public bool ShowEditor
        {
            get { return _showEditor; }
            set { _showEditor = value; NotifyPropertyChanged("ShowEditor"); }
        }

        public string Category
        {
            get { return _category; }
            set { _category = value; NotifyPropertyChanged("Category"); }
        }

        public string SearchStringName
        {
            get { return _searchStringName; }
            set { _searchStringName = value; NotifyPropertyChanged("SearchStringName"); }
        }

        public string Definition
        {
            get { return _definition; }
            set { _definition = value; NotifyPropertyChanged("Definition"); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; NotifyPropertyChanged("IsSelected"); }
        }

        public bool IsAddString
        {
            get { return _isAddString; }
            set { _isAddString = value; NotifyPropertyChanged("IsAddString"); }
        }

        /// <summary>
        /// True once the strings or their selection changed since the profile was loaded or saved.
        /// </summary>
        public bool IsSaveProfileActive
        {
            get { return _isSaveProfileActive; }
            set { _isSaveProfileActive = value; NotifyPropertyChanged("IsSaveProfileActive"); }
        }

        public string InvalidDefinitionErrorMessage
        {
            get { return _invalidDefinitionErrorMessage; }
            set { _invalidDefinitionErrorMessage = value; NotifyPropertyChanged("InvalidDefinitionErrorMessage"); }
        }

        public List<string> AutoCompleteCategories
        {
            get { return _autoCompleteCategories; }
            set { _autoCompleteCategories = value; NotifyPropertyChanged("AutoCompleteCategories"); }
        }

        /// <summary>
        /// Worked out from the current list on every read, so the commands' CanExecute follows the
        /// latest selection.
        /// </summary>
        private bool IsAnyStringSelected => MelretroProfileOperations.IsAnySearchStringSelected(SearchStrings?.ToList());

        /// <summary>
        /// Resolved on each use; the container returns the same view every time.
        /// </summary>
        private IConfigureSearch View => MelretroAppContainer.ResolveInstance(typeof(IConfigureSearch)) as IConfigureSearch;

        private IMelretroMessageBox MessageBox => MelretroAppContainer.ResolveInstance(typeof(IMelretroMessageBox)) as IMelretroMessageBox;

        #endregion

        /// <summary>
        /// Lists every string of the master, those of the active profile selected, with the editor
        /// closed and nothing changed.
        /// </summary>
        public void InitData()
        {
            Profile activeProfile = MelretroProfileOperations.GetActiveProfile();
            CurrentProfileName = CheckActiveProfileStatus() ? activeProfile.Name : NoneSelected;
            // A new collection replaces the old one, and each string gets a handler so selection
            // changes count as unsaved.
            SearchStrings = new ObservableCollection<SearchStringSetting>(MelretroProfileOperations.AllSearchStrings(activeProfile));
            foreach (SearchStringSetting searchString in SearchStrings)
                searchString.PropertyChanged += SearchString_PropertyChanged;
            // Lists each distinct category, compared by exact case, as the editor's suggestions.
            AutoCompleteCategories = SearchStrings.Select(x => x.Category).Distinct().ToList();
            ShowEditor = false;
            InvalidDefinitionErrorMessage = null;
            // Cleared last, so the freshly loaded state counts as saved.
            IsSaveProfileActive = false;
        }

        /// <summary>
        /// False while no profile or the master profile of all strings is active.
        /// </summary>
        public bool CheckActiveProfileStatus()
        {
            Profile activeProfile = MelretroProfileOperations.GetActiveProfile();
            // The master profile is recognised by its name, the same one AllSearchString holds.
            return activeProfile != null && activeProfile.Name != MelretroProfileOperations.AllSearchString;
        }

        private void SearchString_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only selection changes count here; edits of the text are marked by SaveString.
            if (e.PropertyName == "IsSelected")
                IsSaveProfileActive = true;
        }

        private void OpenEditor(SearchStringSetting searchString)
        {
            // The editor works on copies of the values, so Discard leaves the string untouched.
            IsAddString = searchString == null;
            Category = searchString?.Category;
            SearchStringName = searchString?.Name;
            Definition = searchString?.Definition;
            // A new string starts selected; an edited string keeps its current selection.
            IsSelected = searchString == null || searchString.IsSelected;
            InvalidDefinitionErrorMessage = null;
            ShowEditor = true;
            // SetCursor receives true when an existing string is edited and false when a new one
            // is added.
            View.SetCursor(!IsAddString);
        }

        /// <summary>
        /// Adds the new string to the list and the master, or changes the edited one in every profile.
        /// </summary>
        private void SaveString()
        {
            // Only the definition is required; the category and the name may be left empty.
            if (string.IsNullOrWhiteSpace(Definition))
            {
                InvalidDefinitionErrorMessage = "Enter the definition: LIKE patterns separated by commas, such as %email%,%e_mail%.";
                return;
            }
            if (IsAddString)
            {
                // The new string takes the next identifier and is hooked, so later selection
                // changes also mark the profile.
                var searchString = new SearchStringSetting { Id = MelretroProfileOperations.GetNextIdentifier, Category = Category, Name = SearchStringName, Definition = Definition, IsSelected = IsSelected };
                searchString.PropertyChanged += SearchString_PropertyChanged;
                SearchStrings.Add(searchString);
                MelretroProfileOperations.AddSearchStringToAllSearchStrings(searchString);
                SearchStringSelected = searchString;
            }
            else
            {
                // The on-screen object is changed in place; its IsSelected setter also fires the
                // handler, and UpdateToAllReferences carries the change to the profiles.
                SearchStringSelected.Category = Category;
                SearchStringSelected.Name = SearchStringName;
                SearchStringSelected.Definition = Definition;
                SearchStringSelected.IsSelected = IsSelected;
                MelretroProfileOperations.UpdateToAllReferences(SearchStringSelected);
            }
            // Recomputed so that a newly typed category is offered next time.
            AutoCompleteCategories = SearchStrings.Select(x => x.Category).Distinct().ToList();
            ShowEditor = false;
            IsSaveProfileActive = true;
            View.SearchStringCompleted();
        }

        private void DeleteString()
        {
            SearchStringSetting searchString = SearchStringSelected;
            List<string> profileNames;
            // The out list supplies the names of the other profiles that use the string, which the
            // first message shows.
            string message = MelretroProfileOperations.IsSearchStringBeingReferredMoreThanOneProfile(searchString.Id, out profileNames)
                ? string.Format("'{0}' is used by the profiles {1}. Delete it?", searchString.Name, string.Join(", ", profileNames))
                : string.Format("'{0}' will be deleted. Are you sure?", searchString.Name);
            if (MessageBox.ShowWindow(message, MelretroMessageBoxIcon.Warning, MelretroMessageBoxButtonCaption.YesNo))
            {
                // The string is removed from the list on screen, then from the master list, then
                // from every profile, all by Id.
                SearchStrings.Remove(searchString);
                MelretroProfileOperations.RemoveFromMasterList(searchString.Id);
                MelretroProfileOperations.RemoveSearchString(searchString.Id);
                IsSaveProfileActive = true;
            }
        }

        /// <summary>
        /// Stores the selected strings as the active profile's and saves; while the master profile of
        /// all strings is active, a new profile is made instead.
        /// </summary>
        private void SaveProfile()
        {
            // The master profile is never overwritten; saving it asks for a new profile name
            // instead.
            if (!CheckActiveProfileStatus())
            {
                SaveNewProfile();
                return;
            }
            // Replaces the profile's strings with copies of the selected ones, so unselected
            // strings leave the profile.
            MelretroProfileOperations.GetActiveProfile().SearchStringSettings = CopySelectedStrings();
            MelretroProfileOperations.SaveMasterProfile();
            IsSaveProfileActive = false;
        }

        /// <summary>
        /// Copies of the selected strings, for a profile to own apart from the list on screen.
        /// </summary>
        private List<SearchStringSetting> CopySelectedStrings()
        {
            // Deep copies, so later changes on screen reach the profile only when it is saved
            // again.
            return SearchStrings.Where(x => x.IsSelected).ToList().DeepClone();
        }

        private void SaveNewProfile()
        {
            string profileName = (MelretroAppContainer.ResolveInstance(typeof(ISaveNewProfile)) as ISaveNewProfile).ShowWindow();
            // An empty or null name means the dialog was cancelled; nothing changes.
            if (string.IsNullOrEmpty(profileName))
                return;
            var profile = new Profile { Name = profileName, IsActive = true, SearchStringSettings = CopySelectedStrings() };
            // The old active profile is deactivated before the new one is added active, so only
            // one profile stays active.
            MelretroProfileOperations.InactiveActiveProfile();
            MelretroProfileOperations.ProcessToPutIdentifier(profile);
            MelretroProfileOperations.AddProfile(profile);
            MelretroProfileOperations.SaveMasterProfile();
            // Reloads the list for the new profile, which also clears IsSaveProfileActive.
            InitData();
        }

        private void OpenProfile()
        {
            // The current profile name is passed to the dialog; a null result means no profile was
            // chosen.
            Profile profile = (MelretroAppContainer.ResolveInstance(typeof(IOpenProfile)) as IOpenProfile).ShowWindow(CurrentProfileName);
            if (profile == null)
                return;
            MelretroProfileOperations.InactiveActiveProfile();
            // Marks the chosen profile active after all the others are cleared, then saves and
            // reloads.
            profile.IsActive = true;
            MelretroProfileOperations.SaveMasterProfile();
            InitData();
        }

        /// <summary>
        /// Deletes the profile chosen, with its file and its name in the settings; a restore of the
        /// defaults has already removed every profile and returns the master.
        /// </summary>
        private void DeleteProfile()
        {
            Profile profile = (MelretroAppContainer.ResolveInstance(typeof(IDeleteProfile)) as IDeleteProfile).ShowWindow();
            if (profile == null)
                return;
            if (profile.Name != MelretroProfileOperations.AllSearchString)
            {
                MelretroProfileOperations.MasterProfile.Remove(profile);
                // The file is named after the profile with ".xml" in the profiles folder;
                // File.Delete does nothing when that file does not exist.
                File.Delete(Path.Combine(IOHelper.ProfilesFolder, profile.Name + ".xml"));
                (MelretroAppContainer.ResolveInstance(typeof(HostInformation)) as HostInformation).ProfileNames?.RemoveAll(x => x.ToLower() == profile.Name.ToLower());
                // When the deleted profile was active, the master of all strings becomes active so
                // that one profile is still active.
                if (profile.IsActive)
                    MelretroProfileOperations.MakeAllSearchStringsActive();
                MelretroProfileOperations.SaveMasterProfile();
            }
            // Reloads in both cases, so the list shows whichever profile is now active.
            InitData();
        }

        /// <summary>
        /// Closes without a confirmed result, first asking to save unsaved changes.
        /// </summary>
        private void LeaveWindow()
        {
            // The prompt appears only when there are unsaved changes and some string is selected;
            // otherwise unsaved changes stay on screen without being saved.
            if (IsSaveProfileActive && IsAnyStringSelected && MessageBox.ShowWindow(string.Format("Save the changes to '{0}'?", CurrentProfileName), MelretroMessageBoxIcon.Warning, MelretroMessageBoxButtonCaption.YesNo))
                SaveProfile();
            // Hides rather than closes, so the same view and view model are reused next time.
            View.HideWindow();
        }
    }
}
