using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using DraroNex.Models;
using TracerX;
using System.Windows;

namespace DraroNex.Helper
{
    /// <summary>
    ///  This class maintains operations of Melretro profiles and profile strings
    ///  It provides master profile containing all profiles currently available in the system
    ///  It provide load which loads all profiles information and makes the information available to all other classes
    ///  It provides the save which saves profile information to .xml files
    ///  It also provides the operation of profile for add, delete, update etc to make
    ///  Sure that it maitains and synch with profile options off end user in UI
    /// </summary>
    public static class MelretroProfileOperations
    {
        /// <summary>
        /// Gets master profile information. It mainatins information about profiles avaiable in system.
        /// </summary>
        public static MasterProfile<Profile> MasterProfile
        {
            // While nothing is loaded, each call returns a new empty list that is not stored, so
            // anything added through this getter before LoadMasterProfile runs is lost.
            get
            {
                if (_masterProfile == null)
                {
                    return new MasterProfile<Profile>();
                }
                else
                {
                    return _masterProfile;
                }
            }
        }

        /// <summary>
        /// Gets InvalidProfiles list. profiles which got corrupted will be put here.
        /// </summary>
        public static List<string> InvalidProfiles
        {
            // Same as MasterProfile: until LoadAllProfiles runs, adds made through this getter go
            // to a throwaway list.
            get
            {
                if (_invalidProfiles == null)
                {
                    return new List<string>();
                }
                else
                {
                    return _invalidProfiles;
                }
            }
        }
        
        /// <summary>
        /// Checks it master profile is valid.
        /// </summary>
        public static bool IsMasterProfileValid
        {
            get
            {
                if (MasterProfile != null && MasterProfile.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Check if the profile exist in master profile
        /// </summary>
        /// <param name="profileName">Profile Name</param>
        /// <returns>True/False</returns>
        public static bool IsProfileExistInMasterProfile(string profileName)
        {
            // Names are compared case-insensitively, so "PII" and "pii" count as the same profile,
            // which matches how profile file names are compared below.
            if (IsMasterProfileValid && MasterProfile.Count > 0 && !string.IsNullOrEmpty(profileName) && !string.IsNullOrWhiteSpace(profileName))
            {
                if (MasterProfile.Any(x => x.Name.ToLower() == profileName.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if any invalid profile exist in the system.
        /// </summary>
        public static bool HasInvalidProfile
        {
            get
            {
                if (InvalidProfiles != null && InvalidProfiles.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }        

        /// <summary>
        /// Get active profile
        /// </summary>
        /// <returns>Active Profile</returns>
        public static Profile GetActiveProfile()
        {
            if (!IsMasterProfileValid)
            {
                return null;
            }

            return MasterProfile.FirstOrDefault(x => x.IsActive);
        }

        /// <summary>
        /// Get default profile identifier.
        /// </summary>
        /// <returns></returns>
        public static int GetDefaultProfileId()
        {
            if (IsMasterProfileValid)
            {
                // Uses an exact, case-sensitive match on the name, unlike most other lookups in
                // this class; 0 is returned when there is no such profile, and real ids start at
                // 1.
                return MasterProfile.FirstOrDefault(x => x.Name == AllSearchString) != null ? MasterProfile.FirstOrDefault(x => x.Name == AllSearchString).Id : 0;
            }
            return 0;
        }

        /// <summary>
        /// return list of all available search strings on system
        /// </summary>
        /// <param name="profileFromUI">profile object from UI</param>
        /// <returns>list of SearchStringSetting</returns>
        public static List<SearchStringSetting> AllSearchStrings(Profile profileFromUI)
        {
            // Index 0 is the master profile holding every known string; an empty master list has
            // no strings.
            List<SearchStringSetting> allStrings = IsMasterProfileValid ? MasterProfile[0].SearchStringSettings.DeepClone() : new List<SearchStringSetting>();
            // Strings are matched by name, category and definition, not by Id, so a profile string
            // whose Id was never assigned from the master still marks the right entry as selected.
            if(profileFromUI != null && profileFromUI.Name != AllSearchString)
            { 
                foreach (var item in allStrings)
                {
                    var tempItem = profileFromUI.SearchStringSettings.Find(x => (item.Name == x.Name && item.Category == x.Category && item.Definition == x.Definition));
                    if (tempItem != null)
                    {
                        item.IsSelected = true;
                    }
                }
            }
            // Returns a second deep clone, so callers can change IsSelected freely without
            // touching the master profile's strings.
            return allStrings.DeepClone();
        }

        /// <summary>
        /// Checks if active profile is corrupted, if yes it will not happens
        /// </summary>
        public static bool IsActiveProfileCorrupted
        {
            get
            {
                var activeProfile = GetActiveProfile();
                if (activeProfile == null || !HasInvalidProfile)
                {
                    return false;
                }
                else
                {
                    // Invalid entries are file names with ".xml", while profile names have no
                    // extension, so this only matches if the stored entry equals the plain name.
                    return InvalidProfiles.Any(x => x.ToLower() == activeProfile.Name.ToLower());
                }
            }
        }

        /// <summary>
        /// Gets Active profile search strings
        /// </summary>
        /// <returns></returns>
        public static List<SearchStringSetting> GetActiveProfileSearchStrings()
        {
            List<SearchStringSetting> list = new List<SearchStringSetting>();
            if (IsMasterProfileValid && MasterProfile.FirstOrDefault(x => x.IsActive) != null)
            {
                // Copies the list but not the items, so edits to an item change the active
                // profile's strings directly.
                list = new List<SearchStringSetting>(MasterProfile.FirstOrDefault(x => x.IsActive).SearchStringSettings);
            }

            return list;
        }

        /// <summary>
        /// Add new profile to master profile
        /// </summary>
        /// <param name="newProfile"></param>
        public static void AddProfile(Profile newProfile)
        {            
            if (IsMasterProfileValid)
            {
                // A profile added here has no identifiers until ProcessToPutIdentifier(Profile) is
                // called for it.
                MasterProfile.Add(newProfile);
            }
        }

        /// <summary>
        /// Add Search Strings to active profile
        /// </summary>
        /// <param name="searchString"></param>
        public static void AddSearchString(SearchStringSetting searchString)
        {
            if (IsMasterProfileValid)
            {
                // Throws if no profile is active, because GetActiveProfile returns null in that
                // case.
                GetActiveProfile().SearchStringSettings.Add(searchString);
            }
        }

        /// <summary>
        /// Removes search string
        /// </summary>
        /// <param name="searchStringId"></param>
        internal static void RemoveSearchString(int searchStringId)
        {
            if (IsMasterProfileValid)
            {
                GetActiveProfile().SearchStringSettings.RemoveAll(x => x.Id == searchStringId);
            }
        }

        /// <summary>
        /// Adds search string to all search string profile
        /// </summary>
        /// <param name="searchString"></param>
        public static void AddSearchStringToAllSearchStrings(SearchStringSetting searchString)
        {
            // The Id check stops the same string from being added to the master twice; a deep
            // clone is stored so later edits to the caller's object do not leak into the master.
            if (IsMasterProfileValid && !MasterProfile[0].SearchStringSettings.Any(x => x.Id == searchString.Id))
            {
                MasterProfile[0].SearchStringSettings.Add(searchString.DeepClone());
            }
        }

        /// <summary>
        /// Sets active profile property of profile object to false.
        /// </summary>
        public static void InactiveActiveProfile()
        {
            if (IsMasterProfileValid)
            {
                Profile activeProfile = GetActiveProfile();
                if (activeProfile != null)
                {
                    activeProfile.IsActive = false;
                }
            }
        }

        /// <summary>
        /// This returns the list of valid profiles. Melretro Default profile will not come here.
        /// </summary>
        public static List<Profile> GetValidProfiles
        {
            get
            {
                List<Profile> profile = new List<Profile>();
                if (IsMasterProfileValid)
                {
                    profile = MasterProfile.Where(x => x.Name != AllSearchString).ToList();
                }

                return profile;
            }
        }

        /// <summary>
        /// Assigns identifiers for all profiles and search strings inside the profiles.
        /// </summary>
        /// <param name="defaultProfile">Mster profiles list</param>
        public static void ProcessToPutIdentifier(MasterProfile<Profile> defaultProfile)
        {
            foreach (Profile profile in defaultProfile)
            {
                // Ids come from one shared counter, so profile ids and search string ids never
                // collide within a run.
                profile.Id = GetNextIdentifier ;
                // Only the master profile's strings get fresh ids here; strings in other profiles
                // get ids in the second pass.
                if (profile.Name == AllSearchString)
                {
                    foreach (SearchStringSetting searchstring in profile.SearchStringSettings)
                    {
                        searchstring.Id = GetNextIdentifier;
                    }
                }
            }

            // The second pass must run after the first so that master ids already exist; a profile
            // string takes the id of the master entry with equal name, category and definition,
            // which links the same string across profiles.
            foreach (Profile profile in defaultProfile.Where(x => x.Name != AllSearchString))
            { 
                foreach (SearchStringSetting searchString in profile.SearchStringSettings)
                {
                    // A string with no match in the master keeps whatever Id it was loaded with.
                    var foundString = MasterProfile[0].SearchStringSettings.Find(x => searchString.Name == x.Name && searchString.Category == x.Category && searchString.Definition == x.Definition);
                    if (foundString != null)
                    {
                        searchString.Id = foundString.Id;
                    }
                }
            }
        }

        /// <summary>
        /// Assigns identifiers for profiles and search strings
        /// </summary>
        /// <param name="profile">profile object</param>
        public static void ProcessToPutIdentifier(Profile profile)
        {
            profile.Id = GetNextIdentifier;
            foreach (SearchStringSetting searchstring in profile.SearchStringSettings)
            {
                // Unlike the master overload, every string gets a new id here, so strings shared
                // with the master are no longer linked to it by id.
                searchstring.Id = GetNextIdentifier;
            }
        }

        /// <summary>
        /// This maintains the identifier sequence number. It will provide the id of each profile string and profile.
        /// </summary>
        public static int GetNextIdentifier
        {
            get
            {
                // Reading this property moves the counter forward; for example, two reads in a row
                // give 1 and then 2. The counter is never reset, even by RemoveAllProfiles.
                return _identifierSequence++;
            }
        }        

        /// <summary>
        /// This method loads master profile from the master profile file, removing duplicate search strings.
        /// If the master profile file is missing or corrupted it is created again from the golden copy file.
        /// Search strings of other profiles that are missing in the master profile are added to it.
        /// </summary>
        public static void LoadMasterProfile()
        {
            TracerX.Logger logger = MelretroAppContainer.ResolveInstance(typeof(Logger)) as Logger;
            try
            {                
                if (!Directory.Exists(IOHelper.ProfilesFolder))
                {
                    Directory.CreateDirectory(IOHelper.ProfilesFolder);
                }

                // The master profile is rebuilt from scratch, so profiles loaded earlier are
                // dropped.
                _masterProfile = new MasterProfile<Profile>();

                //loads master profile from master profile in source directory in profiles folder
                //or else it will load from golden copy again
                if (File.Exists(IOHelper.MasterProfilePath))
                {
                    logger.Info("Found master file!!!");
                    var tempProfile = Utility.LoadData<Profile>(IOHelper.MasterProfilePath);
                    if (tempProfile == null)
                    {
                        logger.Error("No master profile found.");
                    }
                    else
                    {
                        // Duplicates by category, name and definition are removed, and the first
                        // one in file order is kept, so the same string cannot show up twice in
                        // the master.
                        tempProfile.SearchStringSettings = tempProfile.SearchStringSettings.GroupBy(x => new
                        {
                            x.Category,
                            x.Name,
                            x.Definition,
                        })
                        .Select(y => y.First())
                        .ToList();

                        _masterProfile.Add(tempProfile);
                    }
                }

                //load default golden copy and overwrite everything with ALL SEARCHSTRING PROFILE if anything goes wrong.
                if (_masterProfile.Count == 0)
                {
                    logger.Info("Create mater profile...");
                    var defaultProfile = Utility.LoadData<Profile>(IOHelper.GoldenProfilePath);
                    if (defaultProfile == null)
                    {
                        logger.Error("Default golden copy corrupted!!!");
                    }
                    else
                    {
                        _masterProfile.Add(defaultProfile);
                        // The golden copy is renamed so name-based checks against AllSearchString
                        // can find it.
                        _masterProfile[0].Name = AllSearchString;
                    }
                }

                //if master profile is still broken then made it an empty master profile
                if (_masterProfile.Count == 0)
                {
                    logger.Error("Master profile corrupted!!!");
                    _masterProfile = new MasterProfile<Profile>();
                }

                // Other profiles are loaded only after the master is in place at index 0, because
                // their new strings are merged into MasterProfile[0].
                LoadAllProfiles();
            }
            catch (Exception exception)
            {
                logger.Error("Failed to load master profile. More details - " + exception.Message);
            }

            //if for any reason this master profile does not have any active profile it will be set to true
            //this should not happen still sudden modification to the files will result in this scenario
            var activeProfile = GetActiveProfile();
            // An empty master list has no profile to make active.
            if (activeProfile == null && IsMasterProfileValid)
            {
                MasterProfile[0].IsActive = true;
            }
            
            // Writes the master back at every load, so a file rebuilt from the golden copy or
            // cleared of duplicates is kept on disk; if the master is invalid, an empty profile is
            // written.
            Utility.SaveData<Profile>(IOHelper.MasterProfilePath, IsMasterProfileValid ? MasterProfile[0] : new Profile());
            
             if (IsMasterProfileValid)
            {                
                logger.Error("Adding identifiers!!!");
                // Ids are assigned after every profile is loaded, so the strings merged in from
                // profiles get master ids too.
                ProcessToPutIdentifier(MasterProfile);
            }
        }

        /// <summary>
        /// Load all other profiles, first those named in app settings and then the remaining ones found in the profiles folder.
        /// A profile named in app settings whose file is missing or corrupted is an invalid profile.
        /// </summary>
        private static void LoadAllProfiles()
        {
            _invalidProfiles = new List<string>();
            // Profiles named in app settings load first, so they are already in the list when the
            // folder scan skips names that are loaded.
            LoadProfilesFromAppSettings();
            LoadProfilesFromFileSearch();
        }

        private static void LoadProfilesFromFileSearch()
        {
            TracerX.Logger logger = MelretroAppContainer.ResolveInstance(typeof(Logger)) as Logger;
            try
            {
                //File extensions .xml is used for profile file
                var files = Directory.EnumerateFiles(IOHelper.ProfilesFolder, "*.xml");

                // Skips the master file by its fixed file name; the second test only checks that
                // some loaded profile name is missing from the path, so the real duplicate check
                // is the name test just below.
                foreach (var profileName in files.Where(x => !x.ToLower().Contains("ideramasterprofile.xml") && MasterProfile.Any(y => !x.ToLower().Contains(y.Name.ToLower()))))
                {
                    string justProfileName = Path.GetFileNameWithoutExtension(profileName);
                    if (!MasterProfile.Any(x => justProfileName.ToLower() == x.Name.ToLower()))
                    {
                        // Files already marked invalid by the app-settings pass are not read
                        // again.
                        if (!InvalidProfiles.Any(x => Path.GetFileName(profileName).ToLower() == x.ToLower()))
                        {
                            var tempProfile = Utility.LoadData<Profile>(IOHelper.ProfilesFolder, Path.GetFileName(profileName));
                            if (tempProfile != null)
                            {
                                if (tempProfile.IsActive)
                                {
                                    // A file's active flag wins only over the master profile; if
                                    // another profile already took the active role, this file's
                                    // flag is cleared, so at most one profile stays active.
                                    var activeProfile = MasterProfile.FirstOrDefault(x => x.IsActive && x.Name.ToLower() == AllSearchString.ToLower());
                                    if (activeProfile != null && activeProfile.IsActive)
                                    {
                                        activeProfile.IsActive = false;
                                    }
                                    else
                                    {
                                        tempProfile.IsActive = false;
                                    }
                                }

                                // The profile name is taken from the file name, and the name saved
                                // inside the file is overwritten.
                                tempProfile.Name = justProfileName;
                                newStrings = new List<SearchStringSetting>();
                                _matchFound = false;
                                // A profile with no strings is never added to the master list, and
                                // it is not marked invalid either.
                                if (tempProfile.SearchStringSettings != null && tempProfile.SearchStringSettings.Count > 0)
                                {
                                    tempProfile.SearchStringSettings = tempProfile.SearchStringSettings.GroupBy(x => new
                                    {
                                        x.Category,
                                        x.Name,
                                        x.Definition,
                                    })
                                    .Select(y => y.First())
                                    .ToList();

                                    foreach (var searchString in tempProfile.SearchStringSettings)
                                    {
                                        foreach (var defaultSearchString in MasterProfile[0].SearchStringSettings)
                                        {
                                            // Strings are matched on category, name and
                                            // definition; a string with no match in the master is
                                            // treated as new and merged into it.
                                            if (searchString.Category == defaultSearchString.Category &&
                                                searchString.Name == defaultSearchString.Name &&
                                                searchString.Definition == defaultSearchString.Definition)
                                            {
                                                _matchFound = true;
                                                break;
                                            }
                                            else
                                            {
                                                _matchFound = false;
                                            }
                                        }

                                        if (!_matchFound)
                                        {
                                            newStrings.Add(searchString);
                                        }
                                    }

                                    if (newStrings.Count > 0 && IsMasterProfileValid)
                                    {
                                        // Every profile string is added to the master, so the
                                        // master stays the union of all profiles.
                                        MasterProfile[0].SearchStringSettings.AddRange(newStrings);
                                    }

                                    MasterProfile.Add(tempProfile);
                                }
                            }
                            else
                            {
                                // Only files that fail to load are recorded, by file name with
                                // ".xml".
                                InvalidProfiles.Add(Path.GetFileName(profileName));
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                logger.Error("Failed to load profiles by file search. More details - " + exception.Message);
            }
        }

        /// <summary>
        /// Load profiles from app settings
        /// </summary>
        private static void LoadProfilesFromAppSettings()
        {
            TracerX.Logger logger = MelretroAppContainer.ResolveInstance(typeof(Logger)) as Logger;
            try
            {
                HostInformation host = MelretroAppContainer.ResolveInstance(typeof(HostInformation)) as HostInformation;

                foreach (string profileName in host.ProfileNames)
                {
                    //File extensions .xml is used for profile file
                    if (File.Exists(Path.Combine(IOHelper.ProfilesFolder, profileName + ".xml")))
                    {
                        var tempProfile = Utility.LoadData<Profile>(IOHelper.ProfilesFolder, profileName + ".xml");

                        if (tempProfile != null)
                        {
                            if (tempProfile.IsActive)
                            {
                                // The first active profile from app settings takes over from the
                                // master; later ones are set inactive, so only one stays active.
                                if (!_isActiveProfileFound)
                                {
                                    _isActiveProfileFound = true;
                                    var activeProfile = MasterProfile.FirstOrDefault(x => x.IsActive && x.Name.ToLower() == AllSearchString.ToLower());
                                    if (activeProfile != null)
                                    {
                                        activeProfile.IsActive = false;
                                    }
                                }
                                else
                                {
                                    tempProfile.IsActive = false;
                                }
                            }

                            // The name is taken from the app-settings entry, so it matches the
                            // file name used when saving.
                            tempProfile.Name = profileName;
                            newStrings = new List<SearchStringSetting>();
                            _matchFound = false;
                            if (tempProfile.SearchStringSettings != null && tempProfile.SearchStringSettings.Count > 0)
                            {
                                tempProfile.SearchStringSettings = tempProfile.SearchStringSettings.GroupBy(x => new
                                {
                                    x.Category,
                                    x.Name,
                                    x.Definition,
                                })
                                .Select(y => y.First())
                                .ToList();

                                foreach (var searchString in tempProfile.SearchStringSettings)
                                {
                                    foreach (var defaultSearchString in MasterProfile[0].SearchStringSettings)
                                    {
                                        if (searchString.Category == defaultSearchString.Category &&
                                            searchString.Name == defaultSearchString.Name &&
                                            searchString.Definition == defaultSearchString.Definition)
                                        {
                                            _matchFound = true;
                                            break;
                                        }
                                        else
                                        {
                                            _matchFound = false;
                                        }
                                    }

                                    if (!_matchFound)
                                    {
                                        newStrings.Add(searchString);
                                    }
                                }

                                if (newStrings.Count > 0 && IsMasterProfileValid)
                                {
                                    MasterProfile[0].SearchStringSettings.AddRange(newStrings);
                                }
                                // As in the file search, a profile with no strings is left out of
                                // the master list.
                                MasterProfile.Add(tempProfile);
                            }
                        }
                        else
                        {
                            // A missing or unreadable file is recorded with ".xml" added, the same
                            // form that RemoveInvalidProfiles and IgnoreInvalidProfiles strip back
                            // off.
                            InvalidProfiles.Add(profileName + ".xml");
                        }
                    }
                    else
                    {
                        InvalidProfiles.Add(profileName + ".xml");
                    }
                }
            }
            catch (Exception exception)
            {
                logger.Error("Failed to load profiles by name. More details - " + exception.Message);
            }
        }

        /// <summary>
        /// Save to master profile
        /// </summary>
        public static void SaveMasterProfile()
        {
            if (IsMasterProfileValid)
            {
                if (!Directory.Exists(IOHelper.ProfilesFolder))
                {
                    Directory.CreateDirectory(IOHelper.ProfilesFolder);
                }

                HostInformation host = MelretroAppContainer.ResolveInstance(typeof(HostInformation)) as HostInformation;

                if (host.ProfileNames == null)
                {
                    host.ProfileNames = new List<string>();
                }

                // The master is written to its own path; other profiles are saved as "<Name>.xml"
                // in the profiles folder, and that name is what loading reads back.
                Utility.SaveData<Profile>(IOHelper.MasterProfilePath, MasterProfile[0]);

                foreach (var profile in MasterProfile.Where(x => x.Name.ToLower() != AllSearchString.ToLower()))
                {
                    // Names are added to app settings without case-sensitive duplicates, so the
                    // next load finds every saved profile by name.
                    if (host.ProfileNames.Count == 0 || !host.ProfileNames.Any(x => x.ToLower() == profile.Name.ToLower()))
                    {
                        host.ProfileNames.Add(profile.Name);
                    }
                    Utility.SaveData<Profile>(IOHelper.ProfilesFolder, profile.Name + ".xml", profile);
                }
            }
        }

        /// <summary>
        /// Removes invalid profiles from file storage and master profile list.
        /// </summary>
        internal static void RemoveInvalidProfiles()
        {
            if (IsMasterProfileValid)
            {
                HostInformation host = MelretroAppContainer.ResolveInstance(typeof(HostInformation)) as HostInformation;
                foreach (var profile in InvalidProfiles)
                {
                    string fullPath = System.IO.Path.Combine(IOHelper.ProfilesFolder, profile);
                    string profileNameWithoutExtension = Path.GetFileNameWithoutExtension(profile);
                    if (File.Exists(fullPath))
                    {                        
                        // Deletes the file from disk; this cannot be undone.
                        File.Delete(fullPath);
                    }

                    var remainingProfile = MasterProfile.FirstOrDefault(x => x.Name.ToLower() == profileNameWithoutExtension.ToLower());

                    if (remainingProfile != null)
                    {
                        MasterProfile.Remove(remainingProfile);
                    }

                    if (host.ProfileNames != null && host.ProfileNames.Count > 0)
                    {
                        host.ProfileNames.RemoveAll(x => x.ToLower() == profileNameWithoutExtension.ToLower());
                    }
                }

                // Cleared only after the loop, because removing entries while iterating over the
                // list would throw.
                InvalidProfiles.Clear();
                // Saving right away keeps app settings and files in line with the pruned list.
                SaveMasterProfile();
            }
        }

        /// <summary>
        /// This make sure the invalid profiles are ignored from here and no dupliacte are added to app settings.
        /// </summary>
        internal static void IgnoreInvalidProfiles()
        {
            if (IsMasterProfileValid)
            {
                HostInformation host;
                foreach (var profile in InvalidProfiles)
                {
                    host = MelretroAppContainer.ResolveInstance(typeof(HostInformation)) as HostInformation;
                    if (host != null)
                    {
                        // Removal is exact and case-sensitive, unlike the case-insensitive removal
                        // in RemoveInvalidProfiles.
                        host.ProfileNames.Remove(Path.GetFileNameWithoutExtension(profile));
                    }
                }
            }
        }

        /// <summary>
        /// Removes all profiles and starts the master profile loading as it is fresh the first time
        /// </summary>
        internal static void RemoveAllProfiles()
        {
            if (IsMasterProfileValid)
            {
                if (Directory.Exists(IOHelper.ProfilesFolder))
                {
                    // Deletes every profile file, the master file included, so the reload rebuilds
                    // the master from the golden copy.
                    Directory.Delete(IOHelper.ProfilesFolder, true);
                }

                _masterProfile = null;
                _invalidProfiles = null;

                HostInformation host = MelretroAppContainer.ResolveInstance(typeof(HostInformation)) as HostInformation;
                if (host != null)
                {
                    host.ProfileNames.Clear();
                }

                LoadMasterProfile();
            }
        }

        /// <summary>
        /// Checks if current profile is melretro default profile
        /// </summary>
        /// <param name="profileName"></param>
        /// <returns></returns>
        internal static bool IsMelretroDefaultProfile(string profileName)
        {
            Profile activeProfile = GetActiveProfile();
            
            return (activeProfile != null && activeProfile.Name == AllSearchString);
        }

        /// <summary>
        /// Compares latest searchstring set with existing set and finds out which strings are changed
        /// </summary>
        /// <param name="searchStrings"></param>
        /// <returns></returns>
        internal static List<int> GetChangedStringsListId(List<SearchStringSetting> searchStrings)
        {
            if (IsMasterProfileValid)
            {
                var masterStrings = AllSearchStrings(GetActiveProfile());
                var changedStrings = masterStrings.Except(searchStrings, new SearchStringSettingComparer()).Select(x=>x.Id).ToList();
                // Ids of strings removed from the active profile are taken out, so "changed" and
                // "removed" never list the same id; the removed list is worked out again for every
                // id.
                changedStrings.RemoveAll(x => GetRemovedSearchStringListId(searchStrings).Any(y => y == x));
                return changedStrings;
            }

            return null;
        }

        /// <summary>
        /// Compares latest set of search strings with existing set of profile strings and finds out removed search strings
        /// </summary>
        /// <param name="searchStrings"></param>
        /// <returns></returns>
        internal static List<int> GetRemovedSearchStringListId(List<SearchStringSetting> searchStrings)
        {
            var activeProfile = GetActiveProfile();
            if (activeProfile != null)
            {
                // Strings are compared by Id only; an edited string that keeps its id does not
                // count as removed.
                var removedStrings = activeProfile.SearchStringSettings.Where(x => !searchStrings.Any(y => y.Id == x.Id)).Select(x => x.Id).ToList();
                return removedStrings;
            }

            return null;
        }

        /// <summary>
        /// Updates changed search string information into all other search strings present in other profiles.
        /// </summary>
        /// <param name="searchString">search string information</param>
        internal static void UpdateToAllReferences(SearchStringSetting searchString)
        {
            foreach (Profile profile in MasterProfile)
            {
                // Only the first match per profile is updated; updating by id keeps the same
                // string the same across profiles.
                var searchStringSetting = profile.SearchStringSettings.FirstOrDefault(x => x.Id == searchString.Id);
                if (searchStringSetting != null)
                {
                    searchStringSetting.Category = searchString.Category;
                    searchStringSetting.Definition = searchString.Definition;
                    searchStringSetting.Name = searchString.Name;
                }
            } 
        }

        /// <summary>
        /// Removes search string from the master list
        /// </summary>
        /// <param name="id"></param>
        internal static void RemoveFromMasterList(int id)
        {
            if (IsMasterProfileValid)
            {
                var searchString = MasterProfile[0].SearchStringSettings.FirstOrDefault(x => x.Id == id);
                //search string removed from master list if available
                if (searchString != null)
                {
                    MasterProfile[0].SearchStringSettings.Remove(searchString); 
                }
            }
        }

        /// <summary>
        /// Checks if a search string id is present in any profile other than the master one
        /// </summary>
        /// <param name="id">search string id</param>
        /// <returns></returns>
        internal static bool IsSearchStringBeingReferredMoreThanOneProfile(int id, out List<string> changedStringList)
        {
            changedStringList = new List<string>();

            // Profiles are compared by Id to skip the master, so this relies on ids already being
            // assigned.
            foreach (Profile profile in MasterProfile.Where(x => x.Id != MasterProfile[0].Id))
            {
                if (profile.SearchStringSettings.Any(x => x.Id == id))
                {
                    changedStringList.Add(profile.Name);
                }
            }

            return changedStringList.Count > 0;
        }

        /// <summary>
        /// Checks if any searchstring is selected
        /// </summary>
        /// <param name="searchStrings"></param>
        /// <returns></returns>
        public static bool IsAnySearchStringSelected(List<SearchStringSetting> searchStrings)
        {
            if (searchStrings != null && searchStrings.Count > 0)
            {
                return searchStrings.Any(x => x.IsSelected);
            }

            return false;
        }

        internal static void MakeAllSearchStringsActive()
        {
            if (IsMasterProfileValid)
            {
                //profile 0 in master profile will always be the melretro defalt profile. it will always be made active if all other
                //profiles are removed. application will work with default profile till other profiles are added.
                MasterProfile[0].IsActive = true;
            }
        }
        
        public const string AllSearchString = "AllSearchStrings";        
        static int _identifierSequence = 1;
        static MasterProfile<Profile> _masterProfile;
        static List<string> _invalidProfiles;
        static bool _isActiveProfileFound = false;
        static bool _matchFound = false;
        static List<SearchStringSetting> newStrings;        
    }
}
