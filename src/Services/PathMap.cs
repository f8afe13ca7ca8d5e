using PasswordManager.Data;
using System;
using System.IO;

namespace PasswordManager.Services
{
    /// <summary>
    /// Where the program keeps its files: one folder under the user's application data. The vault
    /// itself lives wherever the settings say.
    /// </summary>
    public static class PathMap
    {
        public static string dataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PasswordManager");
        public static string dataAppData => dataPath;
        public static string dataSettingsPath => Path.Combine(dataPath, "settings.json");
        public static string dataGeneratorSettingsPath => Path.Combine(dataPath, "generator.json");
        public static string dataLicensePath => Path.Combine(dataPath, "license.json");
        public static string dataDbPath => DataSettings.dataSettings().pathToDb;
    }
}
