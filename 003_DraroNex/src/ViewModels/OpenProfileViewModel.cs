/*
 * Backs the window for choosing a saved profile to open and leaves the choice in SelectedProfile
 * when the window hides. InitData must run first: it fills the list from the master profiles minus
 * the "all" search entry and remembers the active profile name. The open command is enabled only
 * for a selected profile other than the active one. Exit clears the selection before hiding, while
 * open hides with the selection intact. Both hide through an IOpenProfile handler resolved once
 * from the container.
 */
using DraroNex.Helper;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Interfaces.Views;
using System.Linq;
using System.Windows.Input;

using System.Collections.ObjectModel;

namespace DraroNex.ViewModels
{
    public class OpenProfileViewModel : ViewModelBase, Interfaces.ViewModels.IOpenProfileViewModel
    {
        #region Private Member Variables

        private ICommand _exitOpenProfileWindowCommand;
        private ICommand _openSelectedProfileCommand;
        private IOpenProfile _openProfileHandler;
        private ObservableCollection<Profile> _profiles;
        private Profile _selectedProfile;
        private string _selectedProfileName;
        /// <summary>
        /// Name passed to InitData, kept only so the open command stays disabled for the profile
        /// already in use.
        /// </summary>
        private string _activeProfileName;

        #endregion

        #region Constructor

        public OpenProfileViewModel()
        {
        }

        #endregion

        #region Commands

        public ICommand ExitOpenProfileWindowCommand
        {
            get { return _exitOpenProfileWindowCommand ?? (_exitOpenProfileWindowCommand = new RelayCommand(ExitWindow)); }
        }

        public ICommand OpenSelectedProfileCommand
        {
            get
            {
                // Example: with "WORK" active, selecting "WORK" keeps the command disabled and
                // selecting "HOME" enables it.
                return _openSelectedProfileCommand ??
                       (_openSelectedProfileCommand = new RelayCommand(OpenProfile, (x) => { return SelectedProfile != null && SelectedProfile.Name != _activeProfileName; }));
            }
        }

        #endregion
        #region Public Properties

        public ObservableCollection<Profile> Profiles
        {
            get { return _profiles; }
            set
            {
                _profiles = value;
                NotifyPropertyChanged("Profiles");
            }
        }

        public string SelectedProfileName
        {
            get { return _selectedProfileName; }
            set
            {
                _selectedProfileName = value;
                NotifyPropertyChanged("SelectedProfileName");
            }
        }

        public Profile SelectedProfile
        {
            get { return _selectedProfile; }
            set
            {
                _selectedProfile = value;
                SelectedProfileName = (value != null) ? value.Name : null;
                NotifyPropertyChanged("SelectedProfile");
            }
        }

        #endregion
        #region Public Methods

        public void InitData(string selectedProfileName)
        {
            Profiles = new ObservableCollection<Profile>(MelretroProfileOperations.MasterProfile.Where(x => { return x.Name != MelretroProfileOperations.AllSearchString; }));
            _activeProfileName = selectedProfileName;
            // Only the name is preset and SelectedProfile is left as it was, so the open command's
            // state does not change until a profile is picked. The placeholder "None Selected"
            // becomes an empty name.
            SelectedProfileName = selectedProfileName == "None Selected" ? string.Empty : selectedProfileName;
        }

        #endregion
        #region Private Methods

        private void ExitWindow(object obj)
        {
            // Clearing first means no profile remains selected once the window hides.
            SelectedProfile = null;
            CloseWindow();
        }

        private void OpenProfile(object obj)
        {
            // Hides without touching the selection, so the chosen profile stays in
            // SelectedProfile.
            CloseWindow();
        }

        private void CloseWindow()
        {
            if (_openProfileHandler == null)
            {
                _openProfileHandler = MelretroAppContainer.ResolveInstance(typeof(IOpenProfile)) as IOpenProfile;
            }
            _openProfileHandler.HideWindow();
        }

        #endregion
    }
}
