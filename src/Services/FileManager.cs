/*
 * Thin helpers over System.IO; CreateDirectory does nothing for a folder that already exists.
 */
using System;
using System.IO;

namespace PasswordManager.Services
{
    public static class FileManager
    {
        public static void directoryCreateAtPath(string path)
        {
            Directory.CreateDirectory(path);
        }

        public static void fileDeleteAtPath(string path)
        {
            // The existence check skips missing files; File.Delete alone would throw when the
            // containing folder is missing.
            if (File.Exists(path)) File.Delete(path);
        }

        /// <summary>
        /// The named folder in the user's Documents, created when missing.
        /// </summary>
        public static string directoryMyDocuments(string subfolder)
        {
            // The Documents path comes from the system for the current user.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), subfolder);
            directoryCreateAtPath(path);
            return path;
        }
    }
}
