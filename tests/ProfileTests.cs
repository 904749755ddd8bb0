/*
 * Checks how MelretroProfileOperations builds, saves, reloads and validates profiles on disk,
 * reading results from its static state and through Utility.LoadData. The first test starts with
 * no profiles folder and expects the master to come from the golden copy, then hides that copy to
 * get an empty master. The other tests write a profile or a corrupt file first, load, and then
 * inspect the active profile, the merged master list or the invalid-profile list.
 */
using System.IO;
using System.Linq;
using DraroNex.Helper;
using DraroNex.Interfaces.ViewModels;
using DraroNex.Models;
using Xunit;

namespace DraroNex.Tests
{
    public class ProfileTests : ProgramTest
    {
        [Fact]
        public void FirstLoadBuildsTheActiveMasterFromTheGoldenCopyAndWritesIt()
        {
            // Nothing has been written yet, so this load is the first one.
            Assert.False(Directory.Exists(IOHelper.ProfilesFolder));

            MelretroProfileOperations.LoadMasterProfile();

            Profile master = MelretroProfileOperations.GetActiveProfile();
            Assert.Equal(MelretroProfileOperations.AllSearchString, master.Name);
            // Only the definitions are compared, in order, between the golden copy and the built
            // master.
            Assert.Equal(Utility.LoadData<Profile>(IOHelper.GoldenProfilePath).SearchStringSettings.Select(x => x.Definition),
                master.SearchStringSettings.Select(x => x.Definition));
            // Reading the file back shows that the load also wrote the master, flagged as active.
            Profile written = Utility.LoadData<Profile>(IOHelper.MasterProfilePath);
            Assert.Equal(master.SearchStringSettings.Count, written.SearchStringSettings.Count);
            Assert.True(written.IsActive);

            // With neither the master file nor the golden copy, the master list stays empty.
            string golden = IOHelper.GoldenProfilePath, away = Path.Combine(DataFolder, "GoldenProfile.xml");
            // The golden copy is moved aside and restored in finally, so a failed assert cannot
            // leave it missing for later tests.
            File.Move(golden, away);
            try
            {
                File.Delete(IOHelper.MasterProfilePath);
                MelretroProfileOperations.LoadMasterProfile();
                Assert.False(MelretroProfileOperations.IsMasterProfileValid);
                // The configure view model builds its list from the master, so an invalid master
                // gives no search strings.
                Resolve<IConfigureSearchViewModel>().InitData();
                Assert.Empty(Resolve<IConfigureSearchViewModel>().SearchStrings);
            }
            finally
            {
                File.Move(away, golden);
            }
        }

        [Fact]
        public void SavedProfileLoadsAgainActiveAndMergesItsNewStringIntoTheMaster()
        {
            // Adds a string the master lacks, so saving and reloading must merge it into the
            // master.
            AddActiveProfile("PAYROLL", "Phone").SearchStringSettings.Add(new SearchStringSetting { Category = "Financial", Name = "Salary", Definition = "%salary%" });
            MelretroProfileOperations.SaveMasterProfile();

            MelretroProfileOperations.LoadMasterProfile();

            Profile payroll = MelretroProfileOperations.GetActiveProfile();
            Assert.Equal("PAYROLL", payroll.Name);
            Assert.Equal(new[] { "Phone", "Salary" }, payroll.SearchStringSettings.Select(x => x.Name));
            var master = MelretroProfileOperations.MasterProfile[0].SearchStringSettings;
            Assert.Single(master, x => x.Name == "Salary");
            // Each profile string must carry the Id of the master entry with the same name, and
            // master Ids must be distinct, so the merge reuses Ids instead of adding duplicates.
            foreach (SearchStringSetting searchString in payroll.SearchStringSettings)
                Assert.Equal(master.Single(x => x.Name == searchString.Name).Id, searchString.Id);
            Assert.Equal(master.Count, master.Select(x => x.Id).Distinct().Count());
        }

        [Fact]
        public void CorruptProfileIsRecordedAndRemoved()
        {
            Directory.CreateDirectory(IOHelper.ProfilesFolder);
            string broken = Path.Combine(IOHelper.ProfilesFolder, "BROKEN.xml");
            // The XML is cut off, so it cannot be read; the load records it by file name and does
            // not fail.
            File.WriteAllText(broken, "<Profile><Name>");

            MelretroProfileOperations.LoadMasterProfile();

            Assert.Equal(new[] { "BROKEN.xml" }, MelretroProfileOperations.InvalidProfiles);
            // Removal deletes the file and clears the invalid-profile flag.
            MelretroProfileOperations.RemoveInvalidProfiles();
            Assert.False(File.Exists(broken));
            Assert.False(MelretroProfileOperations.HasInvalidProfile);
        }
    }
}
