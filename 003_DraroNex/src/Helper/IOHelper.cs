using System;
using System.IO;

namespace DraroNex.Helper
{
    /// <summary>
    /// Where the program keeps its files. The profiles folder is the one the uninstaller removes.
    /// </summary>
    public static class IOHelper
    {
        public static string ProfilesFolder => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), @"Melretro\SQL Column Search");

        /// <summary>
        /// The master profile's file; the profile loader skips it by this name.
        /// </summary>
        public static string MasterProfilePath => Path.Combine(ProfilesFolder, "ideramasterprofile.xml");

        /// <summary>
        /// The default profile shipped beside the program.
        /// </summary>
        public static string GoldenProfilePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GoldenProfile.xml");

        /// <summary>
        /// The saved HostInformation; not an .xml file, so the profile loader never reads it.
        /// </summary>
        public static string HostInformationPath => Path.Combine(ProfilesFolder, "HostInformation.settings");
    }
}
