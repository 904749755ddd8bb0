/*
 * Backs a window for picking a profile to delete or for wiping all user-created profiles, and
 * leaves the result in view-model state rather than returning it. InitData must be called before
 * the window shows: it loads the valid profiles and preselects the active one, unless the active
 * profile's name equals the "all" search entry. Each command asks for confirmation through a
 * message box resolved from the container. It then sets SelectedProfile or IsRestoredPerformed
 * from the answer and hides the window through the delete-profile view handler.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Controls;
using DraroNex.Interfaces.Views;
using DraroNex.Helper;

namespace DraroNex.ViewModels
{
    public class DeleteProfileViewModel : ViewModelBase, Interfaces.ViewModels.IDeleteProfileViewModel
    {
        #region Private Member Variables

        private ICommand _exitDeleteProfileWindowCommand;
        private ICommand _deleteSelectedProfileCommand;
        private ICommand _restoreDefaultSettingsCommand;
        /// <summary>
        /// Resolved from the container on the first close and reused for every later close.
        /// </summary>
        private IDeleteProfile _deleteProfileHandler;
        private IOpenProfile _openProfileHandler;
        private ObservableCollection<Profile> _profiles;
        private Profile _selectedProfile;
        private string _selectedProfileName;

        #endregion

        #region Constructor

        public DeleteProfileViewModel()
        {
        }

        #endregion

        #region Commands

        public ICommand ExitDeleteProfileWindowCommand
        {
            get { return _exitDeleteProfileWindowCommand ?? (_exitDeleteProfileWindowCommand = new RelayCommand(ExitWindow)); }
        }

        public ICommand DeleteSelectedProfileCommand
        {
            get
            {
                // Enabled only while a profile name is set; since the SelectedProfile setter
                // copies the name, picking a row enables it and clearing the selection disables
                // it.
                return _deleteSelectedProfileCommand ??
                       (_deleteSelectedProfileCommand = new RelayCommand(DeleteSelectedProfile, (x) => { return SelectedProfileName != null; }));
            }
        }

        public ICommand RestoreDefaultSettingsCommand
        {
            get
            {
                // Enabled only when the master list holds more than one profile, so with a single
                // entry the restore command stays disabled.
                return _restoreDefaultSettingsCommand ??
                       (_restoreDefaultSettingsCommand = new RelayCommand(RestoreDefaultSettings, (x) => { return MelretroProfileOperations.MasterProfile.Count > 1; }));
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
                // Keeping the name in step with the profile lets the delete command's enable
                // check, which reads the name, follow the list selection.
                SelectedProfileName = (value != null) ? value.Name : null;
                NotifyPropertyChanged("SelectedProfile");
            }
        }


        /// <summary>
        /// Set by RestoreDefaultSettings to the user's answer; left unchanged when no message box
        /// could be resolved.
        /// </summary>
        public bool IsRestoredPerformed { get; private set; }

        #endregion
        #region Public Methods

        public void InitData()
        {
            Profiles = new ObservableCollection<Profile>(MelretroProfileOperations.GetValidProfiles);
            // GetActiveProfile is called twice, once for the name comparison and once for the
            // value; when its name equals AllSearchString nothing is preselected.
            SelectedProfile = (MelretroProfileOperations.AllSearchString == MelretroProfileOperations.GetActiveProfile().Name) ? null : MelretroProfileOperations.GetActiveProfile();
        }

        #endregion
        #region Private Methods

        private void ExitWindow(object obj)
        {
            SelectedProfile = null;
            CloseWindow();
        }

        private void CloseWindow()
        {
            if (_deleteProfileHandler == null)
            {
                _deleteProfileHandler = MelretroAppContainer.ResolveInstance(typeof(IDeleteProfile)) as IDeleteProfile;
            }
            _deleteProfileHandler.HideWindow();
        }

        private void DeleteSelectedProfile(object obj)
        {
            IMelretroMessageBox iderMessage = MelretroAppContainer.ResolveInstance(typeof(IMelretroMessageBox)) as IMelretroMessageBox;
            
            //Check whether window works fine
            if (iderMessage != null)
            {
                //Set Message
                string message = string.Format("'{0}' profile will be deleted. Are you sure?", SelectedProfile != null ? SelectedProfile.Name : string.Empty);
                // Declining clears SelectedProfile, so the window hides with a selection only when
                // the user confirmed or no message box was available. With nothing selected, the
                // prompt shows an empty name between the quotes.
                if (!iderMessage.ShowWindow(message, Models.MelretroMessageBoxIcon.Warning, Models.MelretroMessageBoxButtonCaption.YesNo))
                {
                    SelectedProfile = null;
                }
            }
            // Runs whatever the answer, so the window always hides after the command.
            CloseWindow();
        }

        private void RestoreDefaultSettings(object obj)
        {
            IMelretroMessageBox iderMessage = MelretroAppContainer.ResolveInstance(typeof(IMelretroMessageBox)) as IMelretroMessageBox;

            //Check whether window works fine
            if (iderMessage != null)
            {
                //Set Message
                bool value = iderMessage.ShowWindow("All user created profiles will be deleted. Are you sure?", Models.MelretroMessageBoxIcon.Warning, Models.MelretroMessageBoxButtonCaption.YesNo);
                // Records the answer before acting on it, so a declined restore leaves
                // IsRestoredPerformed false.
                IsRestoredPerformed = value;
                if (value)
                {
                    // After the user profiles are removed, the profile reported as active
                    // afterwards becomes both the selected name and the selected profile.
                    MelretroProfileOperations.RemoveAllProfiles();
                    Profile activeProfile = MelretroProfileOperations.GetActiveProfile();
                    SelectedProfileName = activeProfile.Name;
                    SelectedProfile = activeProfile;
                }
                else
                {
                    // Declining clears the selection, so the window hides with no profile chosen.
                    SelectedProfile = null;
                }
            }
            CloseWindow();
        }

        #endregion
    }
}
