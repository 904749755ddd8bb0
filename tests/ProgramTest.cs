using System;
using System.IO;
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

        public virtual void Dispose()
        {
            if (Directory.Exists(DataFolder))
                Directory.Delete(DataFolder, true);
        }
    }
}
