using System;
using System.IO;
using System.Linq;
using DraroNex.Helper;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DraroNex.Tests
{
    /// <summary>
    /// Starts the program's container with the user's local data (and so the profiles folder) in a
    /// new temporary folder; tests run one at a time because the program's state is static.
    /// </summary>
    public abstract class ProgramTest : IDisposable
    {
        protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "draronex-" + Guid.NewGuid().ToString("N"));

        protected ProgramTest()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
            MelretroAppContainer.Start();
        }

        protected static T Resolve<T>() where T : class
        {
            return MelretroAppContainer.ResolveInstance(typeof(T)) as T;
        }

        /// <summary>
        /// Loads the profiles, then makes a new profile of copies of the named master strings the
        /// active one, as saving a new profile does.
        /// </summary>
        protected static Profile AddActiveProfile(string name, params string[] searchStringNames)
        {
            MelretroProfileOperations.LoadMasterProfile();
            var profile = new Profile { Name = name, IsActive = true };
            profile.SearchStringSettings.AddRange(MelretroProfileOperations.MasterProfile[0].SearchStringSettings.Where(x => searchStringNames.Contains(x.Name)).ToList().DeepClone());
            MelretroProfileOperations.InactiveActiveProfile();
            MelretroProfileOperations.AddProfile(profile);
            return profile;
        }

        public virtual void Dispose()
        {
            if (Directory.Exists(DataFolder))
                Directory.Delete(DataFolder, true);
        }
    }
}
