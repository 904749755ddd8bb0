/*
 * Backs the dialog for naming a new profile and validates the name through IDataErrorInfo. Names
 * are upper-cased when assigned. The indexer checks them for forbidden file-name characters, a
 * reserved name and case-insensitive duplicates among the master profiles, and stores the outcome
 * in two flags plus an error message. The save command reads those flags, so its state reflects
 * the last time the indexer was queried for ProfileName. Saving hides the dialog and keeps the
 * name, while exiting clears the name first.
 */
using DraroNex.Helper;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Interfaces.Views;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;


namespace DraroNex.ViewModels
{
    public class SaveNewProfileViewModel : ViewModelBase, Interfaces.ViewModels.ISaveNewProfileViewModel, IDataErrorInfo
    {
        #region Private Member Variables

        /// <summary>
        /// Both flags are written only by the indexer and read only by the save command's enable
        /// check.
        /// </summary>
        private bool _isDuplicate = false;
        private bool _isValidProfileName = false;
        private ICommand _exitSaveNewProfileWindowCommand;
        private ICommand _saveNewSelectedProfileCommand;
        private ISaveNewProfile _saveNewProfileHandler;
        private string _profileName;
        private string _invalidProfileNameErrorMessage;

        #endregion

        #region Constructor

        public SaveNewProfileViewModel()
        {
        }

        #endregion
        #region Commands

        public ICommand SaveNewSelectedProfileCommand
        {
            get
            {
                // IsNullOrWhiteSpace also covers null and empty, so a blank or spaces-only name
                // keeps the command disabled even while the flags still hold values from an
                // earlier name.
                return _saveNewSelectedProfileCommand ??
                       (_saveNewSelectedProfileCommand = new RelayCommand(SaveProfile,
                    (x) => { return !_isDuplicate && _isValidProfileName && !string.IsNullOrEmpty(ProfileName) && !string.IsNullOrWhiteSpace(ProfileName); }));
            }
        }

        public ICommand ExitSaveNewProfileWindowCommand
        {
            get { return _exitSaveNewProfileWindowCommand ?? (_exitSaveNewProfileWindowCommand = new RelayCommand(CloseWindow)); }
        }

        #endregion
        #region Public Properties

        public string ProfileName
        {
            get { return _profileName; }
            set
            {
                _profileName = value;
                // The condition holds for every non-empty string, spaces included, while null and
                // empty are stored unchanged. Example: "home" is stored as "HOME".
                if (!string.IsNullOrEmpty(_profileName) || !string.IsNullOrWhiteSpace(_profileName))
                {
                    _profileName = _profileName.ToUpper();
                }
                NotifyPropertyChanged("ProfileName");
            }
        }

        public string InvalidProfileNameErrorMessage
        {
            get { return _invalidProfileNameErrorMessage; }
            set
            {
                _invalidProfileNameErrorMessage = value;
                NotifyPropertyChanged("InvalidProfileNameErrorMessage");
            }
        }

        #endregion

        #region Private Methods

        private void SaveProfile(object obj)
        {
            HideWindow();
        }

        private void CloseWindow(object obj)
        {
            // Clearing the name before hiding makes the dialog start empty next time; SaveProfile
            // skips this, so the typed name is kept.
            ProfileName = string.Empty;
            HideWindow();
        }

        private void HideWindow()
        {
            if (_saveNewProfileHandler == null)
            {
                _saveNewProfileHandler = MelretroAppContainer.ResolveInstance(typeof(ISaveNewProfile)) as ISaveNewProfile;
            }
            _saveNewProfileHandler.HideWindow();
        }

        #endregion

        #region IDataErrorInfo Members

        public string Error
        {
            get { return null; }
        }

        public string this[string columnName]
        {
            get 
            {
                // The message is reset on every query, so for other columns or an empty name the
                // indexer returns null and leaves both flags unchanged.
                InvalidProfileNameErrorMessage = null;
                if (columnName == "ProfileName" && !string.IsNullOrEmpty(ProfileName))
                {
                    // Character class matching any one of \ / : * ? " < > |; the doubled quote is
                    // the verbatim-string escape for a single quote mark.
                    string ProfileNameCheck = @"[\\/:*?""<>|]";
                    
                    // Example: "A:B" contains ":" and falls to the invalid branch.
                    if (!Regex.IsMatch(ProfileName, ProfileNameCheck))
                    {
                        _isValidProfileName = true;
                        // Compared in lower case, so "HOME" counts as a duplicate of an existing
                        // "home".
                        _isDuplicate = MelretroProfileOperations.MasterProfile.Any(x => x.Name.ToLower() == ProfileName.ToLower());
                        // The reserved-name message takes precedence over the duplicate message,
                        // although _isDuplicate has already been computed here.
                        if (!string.IsNullOrEmpty(ProfileName) && ProfileName.ToLower() == "ideramasterprofile")
                        {
                            _isValidProfileName = false;
                            InvalidProfileNameErrorMessage = string.Format("'{0}' is reserved name. Please use any other name.", ProfileName);
                            return InvalidProfileNameErrorMessage;
                        }

                        if (_isDuplicate == false)
                        {
                            InvalidProfileNameErrorMessage = null;
                            return null;
                        }
                        else
                        {
                            // Assigns the duplicate message and returns it in one step, leaving
                            // _isValidProfileName true; the save command stays disabled through
                            // _isDuplicate.
                            return InvalidProfileNameErrorMessage = "This profile name already exist";
                        }
                    }
                    else
                    {
                        // Marks the name invalid; _isDuplicate keeps its value from the last name
                        // that passed the character check.
                        _isValidProfileName = false;
                        return InvalidProfileNameErrorMessage = "Invalid Profile Name";
                    }
                } 
                return InvalidProfileNameErrorMessage;
            }
        }

        #endregion
    }
}
