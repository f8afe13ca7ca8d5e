/*
 * Tests saving an edited record as a new version. RecordsManager.makeRecordVersionAsync makes the
 * copy to edit, and DataCenter.saveRecordVersionAsync stores it in place of the previous version,
 * which becomes archived. The first test edits twice, then checks the newest version's ids, a
 * changed field, a deleted field and the history list. The second deletes a whole section from the
 * copy and counts field rows to show that none of its fields survive.
 */
using PasswordManager.Data;
using PasswordManager.Data.Managers.Field;
using PasswordManager.Data.Managers.Groups;
using PasswordManager.Data.Managers.Records;
using PasswordManager.Data.Repositories;
using Xunit;

namespace PasswordManager.Tests;

public class EditRecordTests
{
    /// <summary>
    /// A record "Mail" in a new category, with a default section holding Login and PIN and a
    /// section "Extra" holding Note.
    /// </summary>
    private static async Task<DataRecord> newRecordAsync()
    {
        // Each call starts a fresh vault, so this category and record are the only ones in it.
        await TestVault.createAsync();
        DataCategory category = await GroupsManager.newCategoryAsync("Web");
        DataRecord record = await RecordsManager.newRecordAsync(category, "Mail");
        DataSection section = await RecordsManager.newSectionAsync(record, "_DEFAULT_");
        await FieldManager.newFieldAsync(section, "Login", "TEXT", "alice");
        await FieldManager.newFieldAsync(section, "PIN", "PASSWORD", "1234");
        DataSection extra = await RecordsManager.newSectionAsync(record, "Extra");
        await FieldManager.newFieldAsync(extra, "Note", "TEXT", "remember");
        return record;
    }

    /// <summary>
    /// Assert.Single at both levels fails the test if the reload finds a second category or a
    /// second record, so archived versions must not load as records.
    /// </summary>
    private static DataRecord reloadedRecord(DataGroup library)
    {
        return Assert.Single(Assert.Single(library.subItems).recordItems);
    }

    [Fact]
    public async Task EditedVersionIsSavedWithoutTheRemovedFieldAndTheOldOneArchived()
    {
        DataRecord original = await newRecordAsync();
        // historyRecords lists the archived versions after the first, which the history window
        // reaches through originalId: so the record is edited twice.
        DataRecord record = await RecordsManager.makeRecordVersionAsync(original);
        // Saving takes the previous version first and the edited copy second.
        await DataCenter.saveRecordVersionAsync(original, record);

        DataRecord newVersion = await RecordsManager.makeRecordVersionAsync(record);
        DataSection section = newVersion.recordSections.First(x => x.sectionName == "_DEFAULT_");
        section.sectionFields.First(x => x.fieldName == "Login").fieldValue = "bob";
        // PIN is deleted from the copy before the save, so the saved version must come back
        // without it.
        await FieldManager.deleteFieldAsync(section.sectionFields.First(x => x.fieldName == "PIN"));
        await DataCenter.saveRecordVersionAsync(record, newVersion);

        DataRecord loaded = reloadedRecord(await TestVault.reloadAsync());
        // The loaded record carries the newest version's id, while originalId still names the
        // first record.
        Assert.Equal((newVersion.itemId, original.itemId), (loaded.itemId, loaded.originalId));
        DataField login = Assert.Single(loaded.recordSections.First(x => x.sectionName == "_DEFAULT_").sectionFields);
        Assert.Equal(("Login", "bob"), (login.fieldName, login.fieldValue));
        // Only the intermediate version is listed; the first one is checked separately through its
        // id below.
        DataRecord archived = Assert.Single(await RecordsRepos.historyRecords(loaded));
        Assert.Equal((record.itemId, true), (archived.itemId, archived.isArchive));
        Assert.True((await RecordsRepos.itemById(original.itemId))!.isArchive);
    }

    [Fact]
    public async Task SectionRemovedWhileEditingStaysRemovedWithItsFields()
    {
        DataRecord record = await newRecordAsync();
        // Counted before the edit: the record's fields so far are Login, PIN and Note.
        int fieldsBefore = await FieldsRepos.itemsCount();

        DataRecord newVersion = await RecordsManager.makeRecordVersionAsync(record);
        // The section is deleted from the copy only; the record it came from is saved over next.
        await FieldManager.deleteSectionAsync(newVersion.recordSections.First(x => x.sectionName == "Extra"));
        await DataCenter.saveRecordVersionAsync(record, newVersion);

        DataRecord loaded = reloadedRecord(await TestVault.reloadAsync());
        Assert.Equal("_DEFAULT_", Assert.Single(loaded.recordSections).sectionName);
        // The new version's copies of Login and PIN are all it adds: no row of Note is left over.
        Assert.Equal(fieldsBefore + 2, await FieldsRepos.itemsCount());
    }
}
