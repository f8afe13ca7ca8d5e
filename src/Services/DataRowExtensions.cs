/*
 * Each reader goes through stringValue: the column is first turned into text and then parsed, and
 * text that does not parse falls back to the default instead of throwing.
 */
using System;
using System.Data;

namespace PasswordManager.Services
{
    /// <summary>
    /// Typed readers for columns that the repositories store as text: flags are "1" and "0", and
    /// a NULL column reads as "", Guid.Empty, 0 or false.
    /// </summary>
    public static class DataRowExtensions
    {
        public static string stringValue(this DataRow dataRow, int columnIndex)
        {
            object value = dataRow[columnIndex];
            return value == DBNull.Value ? "" : Convert.ToString(value) ?? "";
        }

        public static Guid guidValue(this DataRow dataRow, int columnIndex)
        {
            // Guid.TryParse accepts the usual forms, with or without hyphens or braces.
            return Guid.TryParse(dataRow.stringValue(columnIndex), out Guid value) ? value : Guid.Empty;
        }

        public static int intValue(this DataRow dataRow, int columnIndex)
        {
            return int.TryParse(dataRow.stringValue(columnIndex), out int value) ? value : 0;
        }

        public static long longValue(this DataRow dataRow, int columnIndex)
        {
            return long.TryParse(dataRow.stringValue(columnIndex), out long value) ? value : 0;
        }

        public static bool boolValue(this DataRow dataRow, int columnIndex)
        {
            string value = dataRow.stringValue(columnIndex);
            // Only "1" and "true" in any case read as true; "0", "", "yes" and NULL all read
            // false.
            return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
