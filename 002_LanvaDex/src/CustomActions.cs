/*
 * Registers an add-in DLL for COM interop during installation by running regasm with /codebase.
 * RegisterCOMInterop gets the regasm folder from GetRegasmPathFromRegistry, then finds the DLL
 * beside the application path stored under a current-user key. Errors are logged and the action
 * still reports success.
 */
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Win32;
using System.Diagnostics;
using System;
using System.IO;

namespace LanvaDex
{
  public class CustomActions
  {
    [CustomAction]
    public static ActionResult RegisterCOMInterop(Session session)
    {
      session.Log("Begin Register for COM Interop");
      try
      {
        string dirPath = GetRegasmPathFromRegistry();
        dirPath = Path.Combine(dirPath, "regasm.exe");
        // With an empty registry path, dirPath is just "regasm.exe", checked against the working
        // directory.
        if (File.Exists(dirPath))
        {
          string appPath = Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\MELRETRO\MELRETRO SQL COLUMN SEARCH", "APPPATH", string.Empty).ToString();

          if (!string.IsNullOrEmpty(appPath))
          {
            // Strips the file name to leave its folder, so "C:\App\tool.exe" becomes "C:\App\".
            appPath = appPath.Replace(Path.GetFileName(appPath), string.Empty);
            ProcessStartInfo processStart = new ProcessStartInfo
            {
              Arguments = string.Format("\"{0}\" /codebase", Path.Combine(appPath, "MelretroSSMSSQLColumnSearchAddin.dll")),
              FileName = dirPath,
              CreateNoWindow = true,
              UseShellExecute = false,
              RedirectStandardOutput = true
            };
            using (Process regasmProcess = new Process { StartInfo = processStart })
            {
              regasmProcess.Start();
              // Waits at most five seconds for regasm.
              regasmProcess.WaitForExit(5000);
              regasmProcess.StandardOutput.ReadToEnd();
              regasmProcess.Close();
            }
          }
        }
        session.Log("Exit Register for COM Interop successfully.");
      }
      catch (Exception ex)
      {
        session.Log(string.Format("Failed to Register for COM Interop due to {0}", ex.Message));
      }
      // Returning Success even after a caught exception means a failed registration shows only in
      // the log.
      return ActionResult.Success;
    }

    private static string GetRegasmPathFromRegistry()
    {
      string installPath = string.Empty;
      string keyValue = string.Empty;
      // The 32-bit view reads the 32-bit framework's install path on 64-bit Windows.
      RegistryKey root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
      using (RegistryKey netKey = root.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
      {
        if (netKey != null)
        {
          keyValue = netKey.GetValue("Install").ToString();
          installPath = netKey.GetValue("InstallPath").ToString();
        }
      }
      // Install must be "1"; otherwise no path is returned.
      if (keyValue != "1")
        return string.Empty;
      return installPath;
    }
  }
}
