/*
 * Drives the installer custom actions the way Windows Installer would: each action gets a new
 * Session, and the test checks the ActionResult and then the action's effects on disk and in the
 * registry. The folder-removal test seeds a profile tree and expects success both while the folder
 * exists and after it is gone. The COM registration test sets the program path and the framework
 * values, runs registration and reads the recorded code base back through RecordedCodeBase.
 * ForgetRegistration clears that record between cases and again in Dispose, which also removes the
 * seeded keys before the base cleanup runs.
 */
using System;
using System.IO;
using DraroNex.Helper;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using Xunit;

namespace DraroNex.Tests
{
    /// <summary>
    /// The custom actions called as Windows Installer calls them: a session, the action, its result.
    /// </summary>
    public class InstallerTests : ProgramTest
    {
        /// <summary>
        /// Per-user key whose APPPATH value points at the program; deleting its parent tree makes
        /// the test expect no registration.
        /// </summary>
        const string ApplicationKey = @"HKEY_CURRENT_USER\SOFTWARE\MELRETRO\MELRETRO SQL COLUMN SEARCH";
        /// <summary>
        /// The Install flag switches the framework check, and InstallPath is aimed at the built
        /// regasm folder so the action runs the executable found there.
        /// </summary>
        const string FrameworkKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";
        /// <summary>
        /// The ProgID of the copied assembly's class, so registering that copy records its CLSID
        /// under this name.
        /// </summary>
        const string AddInClass = "TracerX.Logger";

        [Fact]
        public void RemoveAppFolderDeletesTheProfilesFolderAndAlwaysSucceeds()
        {
            // Seeds a nested folder with a file plus the master profile, so the action must delete
            // a tree that is not empty.
            Directory.CreateDirectory(Path.Combine(IOHelper.ProfilesFolder, "old"));
            File.WriteAllText(Path.Combine(IOHelper.ProfilesFolder, "old", "PAYROLL.xml"), "<Profile/>");
            File.WriteAllText(IOHelper.MasterProfilePath, "<Profile/>");

            Assert.Equal(ActionResult.Success, SyneTo.CustomActions.RemoveAppFolder(new Session()));
            Assert.False(Directory.Exists(IOHelper.ProfilesFolder));
            // A second run, with the folder already gone, must still report success.
            Assert.Equal(ActionResult.Success, SyneTo.CustomActions.RemoveAppFolder(new Session()));
        }

        /// <summary>
        /// The code base the regasm stand-in recorded for the add-in's class, or null.
        /// </summary>
        static string RecordedCodeBase()
        {
            // Follows the ProgID's default CLSID value to its InprocServer32 key; null at either
            // step means nothing is registered.
            string clsid = Registry.GetValue(@"HKEY_CLASSES_ROOT\" + AddInClass + @"\CLSID", "", null) as string;
            return clsid == null ? null : Registry.GetValue(@"HKEY_CLASSES_ROOT\CLSID\" + clsid + @"\InprocServer32", "CodeBase", null) as string;
        }

        /// <summary>
        /// Reads the CLSID before deleting the ProgID tree, because it cannot be read afterwards;
        /// both deletes pass false so missing keys are ignored.
        /// </summary>
        static void ForgetRegistration()
        {
            string clsid = Registry.GetValue(@"HKEY_CLASSES_ROOT\" + AddInClass + @"\CLSID", "", null) as string;
            Registry.ClassesRoot.DeleteSubKeyTree(AddInClass, false);
            if (clsid != null)
                Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + clsid, false);
        }

        [Fact]
        public void RegisterComInteropRunsRegasmOnTheAddInOnlyWhenTheFrameworkAndProgramAreInstalled()
        {
            string program = Directory.CreateDirectory(Path.Combine(DataFolder, "program")).FullName;
            string addIn = Path.Combine(program, "MelretroSSMSSQLColumnSearchAddin.dll");
            // Any managed assembly can serve here; the copy takes the add-in's file name in the
            // program folder, so the expected code base is that file's URI.
            File.Copy(typeof(TracerX.Logger).Assembly.Location, addIn);
            var testFolder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Goes up four levels from the test output folder and re-enters the same two subfolder
            // names, e.g. tests/bin/Debug/net472 becomes stubs/regasm/bin/Debug/net472.
            string regasmFolder = Path.GetFullPath(Path.Combine(testFolder.FullName, @"../../../../stubs/regasm/bin", testFolder.Parent.Name, testFolder.Name));
            Registry.SetValue(ApplicationKey, "APPPATH", Path.Combine(program, "DraroNex.exe"));
            Registry.SetValue(FrameworkKey, "Install", 1);
            Registry.SetValue(FrameworkKey, "InstallPath", regasmFolder);

            Assert.Equal(ActionResult.Success, LanvaDex.CustomActions.RegisterCOMInterop(new Session()));
            Assert.Equal(new Uri(addIn).AbsoluteUri, RecordedCodeBase());

            ForgetRegistration();
            // With the framework flagged as not installed, the action still succeeds but registers
            // nothing.
            Registry.SetValue(FrameworkKey, "Install", 0);
            Assert.Equal(ActionResult.Success, LanvaDex.CustomActions.RegisterCOMInterop(new Session()));
            Assert.Null(RecordedCodeBase());

            Registry.SetValue(FrameworkKey, "Install", 1);
            // Without the application key, registration is skipped, and the action still succeeds.
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\MELRETRO");
            Assert.Equal(ActionResult.Success, LanvaDex.CustomActions.RegisterCOMInterop(new Session()));
            Assert.Null(RecordedCodeBase());
        }

        public override void Dispose()
        {
            // Passing false means keys that a failed test never created are ignored rather than
            // throwing.
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\MELRETRO", false);
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\NET Framework Setup", false);
            ForgetRegistration();
            base.Dispose();
        }
    }
}
