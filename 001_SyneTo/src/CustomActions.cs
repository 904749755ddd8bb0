/*
 * Windows Installer custom action that deletes a per-user folder under local application data,
 * with its contents; any exception is only written to the installer log.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.IO;

namespace SyneTo
{
    public class CustomActions
    {
        [CustomAction]
        public static ActionResult RemoveAppFolder(Session session)
        {
            try
            {
                session.Log("Begin RemoveAppFolder custom action");

                if (Directory.Exists(ProfilesFolder))
                {
                    // Recursive delete, since a non-empty folder would otherwise throw.
                    Directory.Delete(ProfilesFolder, true);
                }
            }
            catch (Exception exception)
            {
                session.Log(string.Format("Failed RemoveAppFolder custom action due to {0}", exception.Message));
            }

            // Success even after a caught failure, so a leftover folder never fails the install.
            return ActionResult.Success;
        }

        private static string ProfilesFolder => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), @"Melretro\SQL Column Search");
    }
}
