/*
 * Tests creating a record from a template the way the new-record window does. A template gets a
 * default section and an extra section; a DataRecord takes its layout through setTemplate and has
 * its fields filled in. DataCenter.storeNewRecordAsync then writes the record, its sections, its
 * fields and the attached file. After a reload the test checks each value, the section order, the
 * stored file bytes, and a file field left without a file.
 */
using PasswordManager.Data;
using PasswordManager.Data.Managers.Groups;
using PasswordManager.Data.Managers.Templates;
using Xunit;

namespace PasswordManager.Tests;

public class NewRecordTests
{
    [Fact]
    public async Task RecordFromTemplateWithAFileReadsBackAfterReload()
    {
        await TestVault.createAsync();
        DataGroup folder = await GroupsManager.newCategoryAsync("Personal");
        // newTemplateAsync already gives the template a first section, used below as
        // templateSections[0] and expected back as _DEFAULT_.
        DataRecordTemplate template = await TemplatesManager.newTemplateAsync("Card");
        await TemplatesManager.newFieldAsync(template.templateSections[0], "Number");
        DataTemplateSection extra = await TemplatesManager.newSectionAsync(template, "Extra");
        await TemplatesManager.newFieldAsync(extra, "PIN", "PASSWORD");
        await TemplatesManager.newFieldAsync(extra, "Scan", "BINARY_FILE");
        await TemplatesManager.newFieldAsync(extra, "Back", "BINARY_FILE");

        // What the new-record window fills in.
        DataRecord filled = new DataRecord { dataGroup = folder };
        // setTemplate builds the record's sections and fields from the template, in the template's
        // order; the indexes below depend on that order.
        filled.setTemplate(template);
        filled.itemName = "Visa";
        filled.recordNotes = "expires soon";
        filled.recordSections[0].sectionFields[0].fieldValue = "4111";
        DataField pin = filled.recordSections[1].sectionFields[0];
        pin.fieldValue = "1234";
        DataField scan = filled.recordSections[1].sectionFields[1];
        // The field's value is set to the file's id, the link a stored file field is read back
        // through.
        scan.dataFile = new DataFile { fileId = Guid.NewGuid(), fileName = "scan.png", fileBytes = [1, 2, 3], fileSize = 3 };
        scan.fieldValue = scan.dataFile.fileId.ToString();
        await DataCenter.storeNewRecordAsync(folder, filled);

        DataRecord record = Assert.Single((await TestVault.reloadAsync()).subItems.Single().recordItems);
        Assert.Equal(("Visa", "expires soon"), (record.itemName, record.recordNotes));
        Assert.Equal(["_DEFAULT_", "Extra"], record.recordSections.Select(x => x.sectionName));
        Assert.Equal("4111", record.recordSections[0].sectionFields.Single().fieldValue);
        DataField[] extraFields = record.recordSections[1].sectionFields.ToArray();
        Assert.Equal(("PIN", "PASSWORD", "1234"), (extraFields[0].fieldName, extraFields[0].fieldType, extraFields[0].fieldValue));
        Assert.Equal(("scan.png", 3L), (extraFields[1].dataFile.fileName, extraFields[1].dataFile.fileSize));
        // The bytes are read from the files table by id, which shows the file itself was written,
        // not only its name and size.
        Assert.Equal([1, 2, 3], (await Data.Repositories.FilesRepos.itemById(extraFields[1].dataFile.fileId)).fileBytes);
        // A file field saved with no file attached reads back as having none.
        Assert.Equal(("Back", "", Guid.Empty), (extraFields[2].fieldName, extraFields[2].fieldValue, extraFields[2].dataFile.fileId));
    }
}
