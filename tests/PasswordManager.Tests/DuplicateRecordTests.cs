/*
 * Tests record duplication against a fresh vault. The first test builds a record with notes, two
 * sections and a file field, reloads it, duplicates it, and compares both records through the text
 * lines contentOf builds. The second test duplicates a file field that holds no file. contentOf
 * reads file bytes back through FilesRepos, so a copy matches only when its file row holds the
 * same name, size and bytes. Reloads go through TestVault.reloadAsync, so the asserts see what the
 * database holds rather than the objects in memory.
 */
using PasswordManager.Data;
using PasswordManager.Data.Managers.Field;
using PasswordManager.Data.Managers.Groups;
using PasswordManager.Data.Managers.Records;
using PasswordManager.Data.Repositories;
using Xunit;

namespace PasswordManager.Tests;

public class DuplicateRecordTests
{
    /// <summary>
    /// Name, notes, sections in order and fields, a file field given as its file's name and bytes.
    /// </summary>
    static async Task<List<string>> contentOf(DataRecord record)
    {
        // The first line joins name, type and notes. Sections are then sorted by sectionOrder and
        // fields by fieldName, so two records compare equal however their lists were loaded.
        List<string> lines = [$"{record.itemName}|{record.recordType}|{record.recordNotes}"];
        foreach (DataSection section in record.recordSections.OrderBy(x => x.sectionOrder))
        {
            lines.Add($"section {section.sectionName}");
            foreach (DataField field in section.sectionFields.OrderBy(x => x.fieldName))
            {
                string value = field.fieldValue;
                // A file field's value is its file's id, which differs between original and copy,
                // so it is replaced by name, size and Base64 bytes. For example, key.pem with
                // bytes 1, 2, 3 becomes key.pem:3:AQID.
                if (field.isBinaryFile)
                {
                    DataFile file = await FilesRepos.itemById(field.dataFile.fileId);
                    value = $"{file.fileName}:{file.fileSize}:{Convert.ToBase64String(file.fileBytes!)}";
                }
                // isRequired is part of the line, so a copy that loses the required flag on Login
                // fails the comparison.
                lines.Add($"{field.fieldName}|{field.fieldType}|{value}|{field.isRequired}");
            }
        }
        return lines;
    }

    [Fact]
    public async Task DuplicateIsANewRecordInTheSameFolderWithTheSameContentAndItsOwnFile()
    {
        await TestVault.createAsync();
        DataCategory folder = await GroupsManager.newCategoryAsync("Work");
        // Stored as DataCenter.actionNewRecord stores a record with a file field.
        DataRecord record = await RecordsManager.newRecordAsync(folder, "Mail", "LOGIN");
        record.recordNotes = "recovery codes in the safe";
        await RecordsRepos.updateItem(record);
        DataSection defaultSection = await RecordsManager.newSectionAsync(record, "_DEFAULT_");
        await FieldManager.newFieldAsync(defaultSection, "Login", "TEXT", "me@example.com", "", true);
        await FieldManager.newFieldAsync(defaultSection, "Password", "PASSWORD", "s3cret!");
        DataSection keysSection = await RecordsManager.newSectionAsync(record, "Keys");
        DataFile file = new DataFile() { fileId = Guid.NewGuid(), fileName = "key.pem", fileSize = 3, fileBytes = [1, 2, 3] };
        await FieldManager.newFieldAsync(keysSection, "Key", "BINARY_FILE", file.fileId.ToString());
        // The field already names this id as its value; the file row is inserted afterwards, and
        // both are stored before the reload below.
        await FilesRepos.insertItem(file);

        // The record is read back from the database, so duplication works on the sections, fields
        // and file ids as stored.
        DataRecord original = (await TestVault.reloadAsync()).subItems.Single().recordItems.Single();
        List<string> originalContent = await contentOf(original);
        DataRecord copy = await RecordsManager.duplicateRecordAsync(original);

        List<DataRecord> records = (await TestVault.reloadAsync()).subItems.Single().recordItems.ToList();
        // Exactly two records in the one folder: the copy lands beside the original.
        Assert.Equal(2, records.Count);
        DataRecord reloadedOriginal = records.Single(x => x.itemId == original.itemId);
        DataRecord reloadedCopy = records.Single(x => x.itemId == copy.itemId);
        // The copy must not share the original's itemHash.
        Assert.NotEqual(reloadedOriginal.itemHash, reloadedCopy.itemHash);
        Assert.Equal(originalContent, await contentOf(reloadedCopy));
        // The original is compared again to show that duplicating left it unchanged.
        Assert.Equal(originalContent, await contentOf(reloadedOriginal));
        // The copy's file is a file of its own, not the original's.
        Assert.NotEqual(file.fileId, reloadedCopy.recordSections.Single(x => x.sectionName == "Keys").sectionFields.Single().dataFile.fileId);
    }

    [Fact]
    public async Task FileFieldWithoutAFileIsCopiedWithoutOne()
    {
        await TestVault.createAsync();
        DataCategory folder = await GroupsManager.newCategoryAsync("Work");
        DataRecord record = await RecordsManager.newRecordAsync(folder, "Scan");
        DataSection section = await RecordsManager.newSectionAsync(record, "_DEFAULT_");
        // An empty value is a file field with no file attached.
        await FieldManager.newFieldAsync(section, "Scan", "BINARY_FILE", "");

        // Duplicated straight from the in-memory record, without a reload.
        DataRecord copy = await RecordsManager.duplicateRecordAsync(record);

        DataField copyField = copy.recordSections.Single().sectionFields.Single();
        // The copy keeps the empty value, and its dataFile carries Guid.Empty rather than a new
        // id.
        Assert.Equal("", copyField.fieldValue);
        Assert.Equal(Guid.Empty, copyField.dataFile.fileId);
    }
}
