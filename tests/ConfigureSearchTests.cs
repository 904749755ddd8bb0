/*
 * Tests for the search-string editor and for the profile rules behind it, with view models
 * resolved through the container as the program wires them. Each test first sets up an active
 * profile and then checks the result through the view model or the saved file.
 */
using System.ComponentModel;
using System.Linq;
using DraroNex.Helper;
using DraroNex.Interfaces.ViewModels;
using Xunit;

namespace DraroNex.Tests
{
    /// <summary>
    /// The search string editor and the profile rules it rests on, as the container joins them.
    /// </summary>
    public class ConfigureSearchTests : ProgramTest
    {
        [Fact]
        public void ListsEveryStringWithTheActiveProfilesSelectedAndSelectsAll()
        {
            // After this, PAYROLL is the current profile with Phone and Password selected, as the
            // asserts below confirm.
            AddActiveProfile("PAYROLL", "Phone", "Password");
            var configureSearch = Resolve<IConfigureSearchViewModel>();

            configureSearch.InitData();

            Assert.Equal("PAYROLL", configureSearch.CurrentProfileName);
            // The editor lists every string of the master profile, in the master's order, not only
            // the profile's own strings.
            Assert.Equal(MelretroProfileOperations.MasterProfile[0].SearchStringSettings.Select(x => x.Name), configureSearch.SearchStrings.Select(x => x.Name));
            Assert.Equal(new[] { "Phone", "Password" }, configureSearch.SearchStrings.Where(x => x.IsSelected).Select(x => x.Name));
            // Saving stays inactive until the selection changes from the profile's.
            Assert.False(configureSearch.IsSaveProfileActive);

            configureSearch.SelectAllCommand.Execute(null);

            // SelectAll marks every string and, being a change, turns saving on.
            Assert.All(configureSearch.SearchStrings, x => Assert.True(x.IsSelected));
            Assert.True(configureSearch.IsSaveProfileActive);
        }

        [Fact]
        public void SavingTheProfileKeepsItsSelectedStrings()
        {
            AddActiveProfile("PAYROLL", "Phone");
            var configureSearch = Resolve<IConfigureSearchViewModel>();
            configureSearch.InitData();
            configureSearch.SearchStrings.First(x => x.Name == "E-mail").IsSelected = true;

            Assert.True(configureSearch.SaveProfileCommand.CanExecute(null));
            configureSearch.SaveProfileCommand.Execute(null);

            Profile payroll = Utility.LoadData<Profile>(IOHelper.ProfilesFolder, "PAYROLL.xml");
            // The saved strings follow the master's order, so E-mail comes before Phone although
            // it was selected later.
            Assert.Equal(new[] { "E-mail", "Phone" }, payroll.SearchStringSettings.Select(x => x.Name));
            // Saving makes the current selection the baseline again, so saving turns off.
            Assert.False(configureSearch.IsSaveProfileActive);
        }

        [Fact]
        public void AStringStandsOnceInTheMasterAndItsEditReachesEveryProfileHoldingIt()
        {
            Profile payroll = AddActiveProfile("PAYROLL", "Phone");
            // PEOPLE holds only a clone of the master's first string, whose definition is checked
            // unchanged at the end.
            var people = new Profile { Name = "PEOPLE", SearchStringSettings = { MelretroProfileOperations.MasterProfile[0].SearchStringSettings[0].DeepClone() } };
            MelretroProfileOperations.AddProfile(people);
            var salary = new SearchStringSetting { Id = MelretroProfileOperations.GetNextIdentifier, Category = "Financial", Name = "Salary", Definition = "%salary%" };

            MelretroProfileOperations.AddSearchStringToAllSearchStrings(salary);
            // The second add of the same Id is a no-op; the assert checks that only one entry
            // exists.
            MelretroProfileOperations.AddSearchStringToAllSearchStrings(salary);
            Assert.Single(MelretroProfileOperations.MasterProfile[0].SearchStringSettings, x => x.Id == salary.Id);

            // The edit is made on a clone, so the master and PAYROLL can only change through
            // UpdateToAllReferences.
            SearchStringSetting phone = payroll.SearchStringSettings.Single().DeepClone();
            phone.Definition = "%phone%,%tel%";
            MelretroProfileOperations.UpdateToAllReferences(phone);
            Assert.Equal("%phone%,%tel%", MelretroProfileOperations.MasterProfile[0].SearchStringSettings.Single(x => x.Id == phone.Id).Definition);
            Assert.Equal("%phone%,%tel%", payroll.SearchStringSettings.Single().Definition);
            // PEOPLE does not hold Phone, so the update leaves its string untouched.
            Assert.Equal("%first%name%,%fname%,%given%name%", people.SearchStringSettings.Single().Definition);
        }

        [Fact]
        public void NewProfileNameRefusesFileNameCharactersTheReservedNameAndDuplicates()
        {
            AddActiveProfile("PAYROLL", "Phone");
            var saveNewProfile = Resolve<ISaveNewProfileViewModel>();
            var errors = (IDataErrorInfo)saveNewProfile;

            // The checks run in this order: characters not allowed in a file name, then the
            // reserved name, then duplicates.
            saveNewProfile.ProfileName = "pay/roll";
            Assert.Equal("Invalid Profile Name", errors["ProfileName"]);
            saveNewProfile.ProfileName = "IderaMasterProfile";
            // The reserved-name check ignores case, and the message shows the name in upper case.
            Assert.Equal("'IDERAMASTERPROFILE' is reserved name. Please use any other name.", errors["ProfileName"]);
            saveNewProfile.ProfileName = "payroll";
            // "payroll" clashes with the existing "PAYROLL", so duplicates are matched without
            // regard to case.
            Assert.Equal("This profile name already exist", errors["ProfileName"]);
            Assert.False(saveNewProfile.SaveNewSelectedProfileCommand.CanExecute(null));

            saveNewProfile.ProfileName = "contacts";
            // A null from the IDataErrorInfo indexer means the name is valid, and only then can
            // the save command run.
            Assert.Null(errors["ProfileName"]);
            Assert.True(saveNewProfile.SaveNewSelectedProfileCommand.CanExecute(null));
        }
    }
}
