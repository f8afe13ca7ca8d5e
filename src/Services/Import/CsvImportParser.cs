/*
 * Turns a CSV file into a header list and rows of strings. read checks that the file exists and is
 * within the size limit. It picks an encoding from a byte-order mark, or tries strict UTF-8 and
 * falls back to Windows-1251, then strips the mark. It guesses the delimiter from the first record
 * and parses the whole text. The first record becomes unique headers, and each later non-blank
 * record is padded or cut to the header count. Problems surface as exceptions, never as a partial
 * result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;

namespace PasswordManager.Services.Import
{
    /// <summary>
    /// Rows built by read always hold exactly headers.Count cells.
    /// </summary>
    public sealed class CsvImportDocument
    {
        public IReadOnlyList<string> headers { get; init; } = Array.Empty<string>();
        public IReadOnlyList<IReadOnlyList<string>> rows { get; init; } = Array.Empty<IReadOnlyList<string>>();
        public char delimiter { get; init; }
        public string encodingName { get; init; } = "";
    }

    public static class CsvImportParser
    {
        /// <summary>
        /// 50 MiB is 52,428,800 bytes; only files strictly larger than this are refused.
        /// </summary>
        const int MaxFileSizeBytes = 50 * 1024 * 1024;

        public static CsvImportDocument read(string filePath)
        {
            FileInfo file = new FileInfo(filePath);
            if (false == file.Exists) throw new FileNotFoundException("The CSV file was not found.", filePath);
            if (MaxFileSizeBytes < file.Length) throw new InvalidOperationException("The CSV file is larger than the supported 50 MB limit.");

            // Must run before detectEncoding, whose Windows-1251 fallback needs the code-page
            // provider on .NET Core and later.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            byte[] bytes = File.ReadAllBytes(filePath);
            Encoding encoding = detectEncoding(bytes);
            string content = encoding.GetString(removePreamble(bytes, encoding));
            char delimiter = detectDelimiter(content);
            List<List<string>> records = parse(content, delimiter);

            while (0 < records.Count && records[records.Count - 1].All(string.IsNullOrWhiteSpace)) records.RemoveAt(records.Count - 1);
            // The loop above has already dropped trailing all-blank records, so a file made only
            // of blank lines ends up empty here.
            if (records.Count == 0) throw new InvalidOperationException("The selected CSV file is empty.");

            List<string> headers = makeUniqueHeaders(records[0]);
            List<IReadOnlyList<string>> rows = new List<IReadOnlyList<string>>();
            foreach (List<string> sourceRow in records.Skip(1))
            {
                // Blank lines in the middle parse as one empty cell and are skipped.
                if (sourceRow.All(string.IsNullOrWhiteSpace)) continue;
                List<string> normalizedRow = new List<string>(headers.Count);
                // With three headers, a row [a] becomes [a, empty, empty], and a five-cell row
                // keeps only its first three cells.
                for (int index = 0; index < headers.Count; index++) normalizedRow.Add(index < sourceRow.Count ? sourceRow[index] : "");
                rows.Add(normalizedRow);
            }

            return new CsvImportDocument
            {
                headers = headers,
                rows = rows,
                delimiter = delimiter,
                encodingName = encoding.WebName
            };
        }

        /// <summary>
        /// A UTF-8 or UTF-16 byte-order mark decides first. Otherwise strict UTF-8 decoding is
        /// tried, and any invalid byte sequence selects Windows-1251. Pure ASCII passes as UTF-8.
        /// </summary>
        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "A UTF-8 validation failure is the expected way to identify the Windows-1251 fallback.")]
        [SuppressMessage("Globalization", "CA1304:Specify CultureInfo", Justification = "Code page 1251 is locale-independent text decoding, not culture-sensitive formatting or parsing.")]
        [SuppressMessage("Globalization", "CA1305:Specify IFormatProvider", Justification = "Code page 1251 is locale-independent text decoding, not culture-sensitive formatting or parsing.")]
        static Encoding detectEncoding(byte[] bytes)
        {
            if (3 <= bytes.Length && bytes[0] == 0xEF && bytes[1] == 0xBB && bytes[2] == 0xBF) return new UTF8Encoding(true);
            if (2 <= bytes.Length && bytes[0] == 0xFF && bytes[1] == 0xFE) return Encoding.Unicode;
            if (2 <= bytes.Length && bytes[0] == 0xFE && bytes[1] == 0xFF) return Encoding.BigEndianUnicode;

            try
            {
                // The decoded text is discarded; only whether decoding throws matters.
                _ = new UTF8Encoding(false, true).GetString(bytes);
                return new UTF8Encoding(false);
            }
            catch (DecoderFallbackException)
            {
                return Encoding.GetEncoding(1251);
            }
        }

        /// <summary>
        /// Strips the preamble only if the file really starts with it, so EF BB BF 61 becomes 61;
        /// in every other case the same array is returned.
        /// </summary>
        static byte[] removePreamble(byte[] bytes, Encoding encoding)
        {
            byte[] preamble = encoding.GetPreamble();
            if (preamble.Length == 0 || bytes.Length < preamble.Length) return bytes;

            for (int index = 0; index < preamble.Length; index++)
            {
                if (bytes[index] != preamble[index]) return bytes;
            }

            return bytes.Skip(preamble.Length).ToArray();
        }

        /// <summary>
        /// The candidate with the most unquoted occurrences in the first record wins, and ties go
        /// to the earlier candidate. For example, a;b;c scores 0, 2 and 0, which gives ';'. When
        /// none of the candidates occurs, the result is ','.
        /// </summary>
        static char detectDelimiter(string content)
        {
            char[] candidates = new[] { ',', ';', '\t' };
            int bestScore = -1;
            char bestDelimiter = ',';

            foreach (char candidate in candidates)
            {
                int score = countDelimitersInFirstRecord(content, candidate);
                if (bestScore < score)
                {
                    bestScore = score;
                    bestDelimiter = candidate;
                }
            }

            return bestDelimiter;
        }

        /// <summary>
        /// Stops at the first unquoted line break, so a quoted newline inside a header does not cut
        /// the count short.
        /// </summary>
        static int countDelimitersInFirstRecord(string content, char delimiter)
        {
            bool isQuoted = false;
            int count = 0;
            for (int index = 0; index < content.Length; index++)
            {
                char ch = content[index];
                if ('"' == ch)
                {
                    if (isQuoted && index + 1 < content.Length && '"' == content[index + 1]) index++;
                    else isQuoted = !isQuoted;
                    continue;
                }
                if (false == isQuoted && ch == delimiter) { count++; continue; }
                if (false == isQuoted && ('\r' == ch || '\n' == ch)) break;
            }
            return count;
        }

        static List<List<string>> parse(string content, char delimiter)
        {
            List<List<string>> records = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder cell = new StringBuilder();
            bool isQuoted = false;

            for (int index = 0; index < content.Length; index++)
            {
                char ch = content[index];
                if (isQuoted)
                {
                    if ('"' == ch)
                    {
                        // A doubled quote is one literal quote. A single quote closes quoting, and
                        // any later characters join the same cell, so "ab"c yields abc.
                        if (index + 1 < content.Length && '"' == content[index + 1]) { cell.Append('"'); index++; }
                        else isQuoted = false;
                    }
                    else cell.Append(ch);
                    continue;
                }

                // Quoting opens only at the start of a cell; a quote in the middle of a cell stays
                // literal.
                if ('"' == ch && cell.Length == 0) { isQuoted = true; continue; }
                if (ch == delimiter) { row.Add(cell.ToString()); cell.Clear(); continue; }
                if ('\r' == ch || '\n' == ch)
                {
                    // CRLF counts as one break; otherwise it would add an empty record.
                    if ('\r' == ch && index + 1 < content.Length && '\n' == content[index + 1]) index++;
                    row.Add(cell.ToString());
                    cell.Clear();
                    records.Add(row);
                    row = new List<string>();
                    continue;
                }

                cell.Append(ch);
            }

            // A missing closing quote fails the whole import.
            if (isQuoted) throw new InvalidOperationException("The CSV file contains an unterminated quoted value.");
            // Keeps a final record that has no closing line break, so x, at the very end gives [x,
            // empty].
            if (0 < cell.Length || 0 < row.Count)
            {
                row.Add(cell.ToString());
                records.Add(row);
            }
            return records;
        }

        /// <summary>
        /// Blank headers become Column N, numbered from 1, and repeats are numbered
        /// case-insensitively: Name, name, Name give Name, name (2), Name (3).
        /// </summary>
        static List<string> makeUniqueHeaders(IReadOnlyList<string> sourceHeaders)
        {
            Dictionary<string, int> counts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            List<string> headers = new List<string>();
            for (int index = 0; index < sourceHeaders.Count; index++)
            {
                string header = sourceHeaders[index].Trim().TrimStart('\ufeff');
                if (string.IsNullOrWhiteSpace(header)) header = "Column " + (index + 1);
                counts.TryGetValue(header, out int count);
                count++;
                counts[header] = count;
                headers.Add(1 == count ? header : header + " (" + count + ")");
            }
            return headers;
        }
    }
}
