/*
 * Each CSV is written to a new folder of the test run and read back by CsvImportMapper. The tests
 * check quoting with a semicolon separator, how header names map onto record fields, and refusal
 * of files without data rows. They also check that the trial limit counts the records already in
 * the vault as well as the rows to import.
 */
using PasswordManager.Data;
using PasswordManager.Data.Managers.Groups;
using PasswordManager.Services.Import;
using Xunit;

namespace PasswordManager.Tests;

/// <summary>
/// File → Import CSV as the main screen joins it: read and map the file, the trial rule for the
/// number of rows, then the import into a new folder named after the file.
/// </summary>
public class ImportTests
{
    static string writeCsv(string fileName, string content)
    {
        string path = Path.Combine(TestVault.newFolder(), fileName);
        File.WriteAllText(path, content);
        return path;
    }

    [Fact]
    public async Task CsvImportsIntoNewFolderUnderSelectedFolder()
    {
        await TestVault.createAsync();
        DataGroup selectedGroup = await GroupsManager.newCategoryAsync("Imports");
        // Semicolon-separated. The quoted title keeps its semicolon, and in the quoted password a
        // doubled quote stands for one, so "p""w;1" reads as p"w;1.
        string path = writeCsv("Bank logins.csv",
            "Title;Website;Login;Password;Notes;PIN\n" +
            "\"Bank; main\";https://bank.example.com;alice;\"p\"\"w;1\";first;1234\n");

        List<PasswordImportItem> importItems = CsvImportMapper.readItems(path);
        Assert.True(await DataCenter.dataCenter.trialAllowsRecordsAsync(importItems.Count));
        // The new folder is named after the file without its .csv extension.
        await PasswordImportService.importAsync(selectedGroup, Path.GetFileNameWithoutExtension(path), importItems);

        // The imported folder is created under the selected category, not at the top level.
        DataGroup importedFolder = Assert.Single(Assert.Single((await TestVault.reloadAsync()).subItems).subItems);
        Assert.Equal("Bank logins", importedFolder.itemName);
        DataRecord record = Assert.Single(importedFolder.recordItems);
        Assert.Equal("Bank; main", record.itemName);
        Assert.Equal("first", record.recordNotes);
        Dictionary<string, string> fields = record.recordSections.SelectMany((x) => x.sectionFields).ToDictionary((x) => x.fieldName, (x) => x.fieldValue);
        // The Login column is stored under the field name User Name, while Website, Password and
        // PIN keep their header names.
        Assert.Equal("alice", fields["User Name"]);
        Assert.Equal("p\"w;1", fields["Password"]);
        Assert.Equal("https://bank.example.com", fields["Website"]);
        Assert.Equal("1234", fields["PIN"]);
    }

    /// <summary>
    /// An empty file and a file with only a header both throw.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("name,username,password\n")]
    public void FileWithoutRowsIsRefused(string content)
    {
        Assert.Throws<InvalidOperationException>(() => CsvImportMapper.readItems(writeCsv("empty.csv", content)));
    }

    [Fact]
    public async Task TrialRuleCountsTheRowsToImport()
    {
        await TestVault.createAsync();
        // Eleven comma-separated data rows, Site 1 to Site 11.
        string rows = string.Concat(Enumerable.Range(1, 11).Select((x) => $"Site {x},user{x},secret{x}\n"));
        List<PasswordImportItem> elevenItems = CsvImportMapper.readItems(writeCsv("eleven.csv", "name,username,password\n" + rows));
        // On an empty vault eleven rows are refused and three accepted. With the checks below,
        // this puts the limit at ten records in all: 8 + 2 = 10 passes and 8 + 3 = 11 fails.
        Assert.False(await DataCenter.dataCenter.trialAllowsRecordsAsync(elevenItems.Count));
        Assert.True(await DataCenter.dataCenter.trialAllowsRecordsAsync(3));

        // The records already in the vault count too: 8 held, then 2 more fit and 3 do not.
        await PasswordImportService.importAsync(null, "eight", elevenItems.Take(8).ToList());
        Assert.True(await DataCenter.dataCenter.trialAllowsRecordsAsync(2));
        Assert.False(await DataCenter.dataCenter.trialAllowsRecordsAsync(3));
    }
}
