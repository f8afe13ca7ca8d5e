/*
 * Plain data carriers for password import. An item holds the standard login fields, a date and any
 * extra named fields. The result reports the folder the items went into and how many were
 * imported.
 */
using System;
using System.Collections.Generic;
using PasswordManager.Data;

namespace PasswordManager.Services.Import
{
    public sealed class PasswordImportField
    {
        public string name { get; init; } = "";
        public string value { get; init; } = "";
        /// <summary>
        /// Extra fields default to type TEXT when none is given.
        /// </summary>
        public string type { get; init; } = "TEXT";
    }

    public sealed class PasswordImportItem
    {
        public string name { get; init; } = "";
        public string website { get; init; } = "";
        public string username { get; init; } = "";
        public string password { get; init; } = "";
        public string notes { get; init; } = "";
        public DateTime date { get; init; }
        public IReadOnlyList<PasswordImportField> additionalFields { get; init; } = Array.Empty<PasswordImportField>();
    }

    public sealed class PasswordImportResult
    {
        public DataGroup importedFolder { get; init; } = null!;
        public int importedCount { get; init; }
    }
}
