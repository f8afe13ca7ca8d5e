using PasswordManager.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PasswordManager.Services
{
    /// <summary>
    /// Copies the vault into the backup folder under a time-stamped name, e.g.
    /// secrets_20260101_120000_000.sgrd, and keeps only the newest backupCount copies of it.
    /// </summary>
    public static class BackupManager
    {
        const string timeStampFormat = "yyyyMMdd_HHmmss_fff";

        /// <summary>
        /// True when no backup was wanted or the copy was made; false, with the reason, when it
        /// failed.
        /// </summary>
        public static bool tryCreateBackupOnOpen(string dbPath, bool enabled, out string message)
        {
            message = "";
            if (!enabled) return true;

            DataSettings settings = DataSettings.dataSettings();
            try
            {
                if (string.IsNullOrWhiteSpace(settings.backupDirectory))
                {
                    message = "No backup folder is configured.";
                    return false;
                }
                FileManager.directoryCreateAtPath(settings.backupDirectory);
                string backupName = Path.GetFileNameWithoutExtension(dbPath) + "_" + DateTime.Now.ToString(timeStampFormat) + Path.GetExtension(dbPath);
                File.Copy(dbPath, Path.Combine(settings.backupDirectory, backupName), false);

                foreach (FileInfo oldBackup in getBackupFiles(dbPath, settings.backupDirectory).Skip(Math.Max(1, settings.backupCount)))
                {
                    oldBackup.Delete();
                }
                return true;
            }
            catch (Exception exception)
            {
                message = exception.Message;
                return false;
            }
        }

        /// <summary>
        /// This vault's copies in the folder, newest first; none when the folder is missing.
        /// </summary>
        public static IEnumerable<FileInfo> getBackupFiles(string pathToDb, string backupDirectory)
        {
            if (string.IsNullOrWhiteSpace(pathToDb) || string.IsNullOrWhiteSpace(backupDirectory) || !Directory.Exists(backupDirectory))
            {
                return Enumerable.Empty<FileInfo>();
            }
            string namePrefix = Path.GetFileNameWithoutExtension(pathToDb) + "_";
            string extension = Path.GetExtension(pathToDb);
            return new DirectoryInfo(backupDirectory).GetFiles(namePrefix + "*" + extension)
                .Where(file => file.Name.Length == namePrefix.Length + timeStampFormat.Length + extension.Length)
                .OrderByDescending(file => file.Name, StringComparer.Ordinal)
                .ToList();
        }
    }
}
