/*
 * Formats byte counts for display by dividing by 1024 until the value is below 1024 or the last
 * unit, TB, is reached.
 */
using System;

namespace PasswordManager.Services
{
    public static class ConvertHelper
    {
        static readonly string[] sizeUnits = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// A byte count as text, e.g. 1536 gives "1.5 KB".
        /// </summary>
        public static string fileSize(long bytes, int decimals = 1)
        {
            double size = bytes;
            int unit = 0;
            while (1024 <= Math.Abs(size) && unit < sizeUnits.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            // ToString follows the current culture, so 1.5 KB may read 1,5 KB.
            return Math.Round(size, decimals).ToString() + " " + sizeUnits[unit];
        }
    }
}
