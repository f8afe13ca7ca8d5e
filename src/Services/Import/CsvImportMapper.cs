using System;
using System.Collections.Generic;
using System.Linq;

namespace PasswordManager.Services.Import
{
    /// <summary>
    /// Turns the rows of a CSV file into import items by their headers, ignoring case: name or
    /// title, url or website, username or login, password, notes. Every other column with a value
    /// becomes an additional field named after its header.
    /// </summary>
    public static class CsvImportMapper
    {
        static readonly string[] nameHeaders = { "name", "title" };
        static readonly string[] websiteHeaders = { "url", "website" };
        static readonly string[] usernameHeaders = { "username", "login" };
        static readonly string[] passwordHeaders = { "password" };
        static readonly string[] notesHeaders = { "notes" };

        /// <summary>
        /// Reads the file and maps its rows. A file that cannot be read, or holds no rows, throws
        /// with the message to show.
        /// </summary>
        public static List<PasswordImportItem> readItems(string filePath)
        {
            List<PasswordImportItem> importItems = toImportItems(CsvImportParser.read(filePath));
            if (importItems.Count == 0) throw new InvalidOperationException("The selected CSV file has no records.");
            return importItems;
        }

        public static List<PasswordImportItem> toImportItems(CsvImportDocument document)
        {
            // The first column whose header matches takes the value; -1 when the file has none.
            int nameIndex = indexOf(document.headers, nameHeaders);
            int websiteIndex = indexOf(document.headers, websiteHeaders);
            int usernameIndex = indexOf(document.headers, usernameHeaders);
            int passwordIndex = indexOf(document.headers, passwordHeaders);
            int notesIndex = indexOf(document.headers, notesHeaders);
            int[] mappedIndexes = { nameIndex, websiteIndex, usernameIndex, passwordIndex, notesIndex };

            List<PasswordImportItem> importItems = new List<PasswordImportItem>();
            foreach (IReadOnlyList<string> row in document.rows)
            {
                List<PasswordImportField> additionalFields = new List<PasswordImportField>();
                for (int index = 0; index < document.headers.Count; index++)
                {
                    if (mappedIndexes.Contains(index) || string.IsNullOrWhiteSpace(row[index])) continue;
                    additionalFields.Add(new PasswordImportField { name = document.headers[index], value = row[index] });
                }
                importItems.Add(new PasswordImportItem
                {
                    name = valueAt(row, nameIndex),
                    website = valueAt(row, websiteIndex),
                    username = valueAt(row, usernameIndex),
                    password = valueAt(row, passwordIndex),
                    notes = valueAt(row, notesIndex),
                    date = DateTime.Now,
                    additionalFields = additionalFields
                });
            }
            return importItems;
        }

        static int indexOf(IReadOnlyList<string> headers, string[] names)
        {
            for (int index = 0; index < headers.Count; index++)
            {
                if (names.Contains(headers[index], StringComparer.OrdinalIgnoreCase)) return index;
            }
            return -1;
        }

        static string valueAt(IReadOnlyList<string> row, int index)
        {
            return 0 <= index ? row[index] : "";
        }
    }
}
