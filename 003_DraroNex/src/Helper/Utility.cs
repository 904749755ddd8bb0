/*
 * Wraps two kinds of storage. The appSettings entries are read from the program's configuration
 * file and written back to it. Any object can also be written to or read from an XML file with
 * XmlSerializer. Loading never throws and yields null on failure, so callers supply their own
 * default, as the container does for HostInformation.
 */
using System;
using System.Configuration;
using System.IO;
using System.Xml.Serialization;

namespace DraroNex.Helper
{
    /// <summary>
    /// Reads and writes the program's appSettings, and saves and loads objects as XML files.
    /// </summary>
    public static class Utility
    {
        public static string ReadFromConfig(string key)
        {
            // Opens the configuration file on each call, so the value is read from disk every
            // time.
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Null when the key is absent.
            return config.AppSettings.Settings[key]?.Value;
        }

        public static void WriteToConfig(string key, string value)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // The key is removed first so that it ends up holding only the new value; the removal
            // does nothing when the key is absent.
            config.AppSettings.Settings.Remove(key);
            config.AppSettings.Settings.Add(key, value);
            config.Save(ConfigurationSaveMode.Modified);
            // Refreshes the section, so later reads through ConfigurationManager.AppSettings see
            // the new value instead of a cached one.
            ConfigurationManager.RefreshSection("appSettings");
        }

        public static void SaveData<T>(string path, T data)
        {
            // File.Create replaces any existing file, so each save rewrites it whole.
            using (var stream = File.Create(path))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, data);
            }
        }

        public static void SaveData<T>(string folder, string fileName, T data)
        {
            SaveData(Path.Combine(folder, fileName), data);
        }

        /// <summary>
        /// Returns null when the file is missing or cannot be read as a T.
        /// </summary>
        public static T LoadData<T>(string path) where T : class
        {
            try
            {
                using (var stream = File.OpenRead(path))
                {
                    return new XmlSerializer(typeof(T)).Deserialize(stream) as T;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static T LoadData<T>(string folder, string fileName) where T : class
        {
            return LoadData<T>(Path.Combine(folder, fileName));
        }
    }
}
