using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;

namespace InstallerHost
{
    /// <summary>
    /// Does Windows Installer's part for one custom action: a session, what the installer and .NET
    /// setup leave in the registry, the action, and its result.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// InstallerHost.exe RemoveAppFolder
        /// InstallerHost.exe RegisterCOMInterop PROGRAM_PATH REGASM_FOLDER
        /// </summary>
        public static int Main(string[] args)
        {
            var session = new Session();
            ActionResult result;
            if (args.Length == 1 && args[0] == "RemoveAppFolder")
                result = SyneTo.CustomActions.RemoveAppFolder(session);
            else if (args.Length == 3 && args[0] == "RegisterCOMInterop")
            {
                Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\MELRETRO\MELRETRO SQL COLUMN SEARCH", "APPPATH", Path.GetFullPath(args[1]));
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Install", 1);
                Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "InstallPath", Path.GetFullPath(args[2]));
                result = LanvaDex.CustomActions.RegisterCOMInterop(session);
            }
            else
            {
                Console.Error.WriteLine("usage: InstallerHost.exe RemoveAppFolder | RegisterCOMInterop PROGRAM_PATH REGASM_FOLDER");
                return 2;
            }
            Console.WriteLine("ActionResult: {0}", result);
            return 0;
        }
    }
}
