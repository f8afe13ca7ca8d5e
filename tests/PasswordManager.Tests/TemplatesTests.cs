/*
 * Tests a record template from creation to deletion. It is created through the managers, edited in
 * memory, saved through the repositories, reloaded through TemplatesControlViewModel, renamed, and
 * deleted. Section and field row counts are taken first, so the final check shows that
 * deleteTemplateAsync removes every row the template added, whatever rows the empty vault already
 * held.
 */
using PasswordManager.Controls.Settings.ViewModels;
using PasswordManager.Data;
using PasswordManager.Data.Managers.Templates;
using PasswordManager.Data.Repositories;
using Xunit;

namespace PasswordManager.Tests;

public class TemplatesTests
{
    /// <summary>
    /// Loads the templates as the settings' TemplatesControl does and picks one by id.
    /// </summary>
    private static async Task<DataRecordTemplate> reloadAsync(Guid templateId)
    {
        // A fresh view model loads all templates from the vault, so the returned object reflects
        // what was stored, not the instance being edited.
        TemplatesControlViewModel viewModel = new TemplatesControlViewModel();
        await viewModel.loadTemplatesAsync();
        return viewModel.templatesList.Single(x => x.templateId == templateId);
    }

    [Fact]
    public async Task TemplateWithSectionsAndFieldsIsSavedReloadedRenamedAndDeleted()
    {
        await TestVault.createAsync();
        int sectionsBefore = await TemplateSectionsRepos.itemsCount();
        int fieldsBefore = await TemplateFieldsRepos.itemsCount();

        // Added as the control's buttons add them, then edited and saved as its Save button does.
        DataRecordTemplate template = await TemplatesManager.newTemplateAsync("New template");
        DataTemplateSection server = await TemplatesManager.newSectionAsync(template, "Server", -1);
        // newTemplateAsync already gave the template its _DEFAULT_ section.
        DataTemplateSection defaultSection = template.templateSections.Single(x => x.sectionName == "_DEFAULT_");
        await TemplatesManager.newFieldAsync(defaultSection, "Login", "TEXT", "", "", "");
        DataTemplateField kind = await TemplatesManager.newFieldAsync(server, "Kind", "TEXT", "", "", "");
        await TemplatesManager.newFieldAsync(server, "Secret", "PASSWORD", "", "", "");
        // These changes live only in memory until the loop below writes them.
        kind.fieldType = "URL";
        kind.fieldEnums = "web, mail";
        kind.fieldDescription = "Which service";
        kind.isRequired = true;
        template.templateName = "Server";
        // Every level is written: the template, then each section, then each of its fields.
        await TemplatesRepos.updateItem(template);
        foreach (DataTemplateSection section in template.templateSections)
        {
            await TemplateSectionsRepos.updateItem(section);
            foreach (DataTemplateField field in section.sectionFields)
            {
                await TemplateFieldsRepos.updateField(field);
            }
        }

        DataRecordTemplate loaded = await reloadAsync(template.templateId);
        Assert.Equal("Server", loaded.templateName);
        // Sorted by sectionOrder, _DEFAULT_ must come back ahead of Server.
        Assert.Equal(new[] { "_DEFAULT_", "Server" }, loaded.templateSections.OrderBy(x => x.sectionOrder).Select(x => x.sectionName));
        DataTemplateSection loadedServer = loaded.templateSections.Single(x => x.sectionName == "Server");
        DataTemplateField loadedKind = loadedServer.sectionFields.Single(x => x.fieldName == "Kind");
        Assert.Equal(("URL", "web, mail", "Which service", true), (loadedKind.fieldType, loadedKind.fieldEnums, loadedKind.fieldDescription, loadedKind.isRequired));
        // Secret was never marked required and reads back false, so the flag set on Kind did not
        // spread to other fields.
        Assert.False(loadedServer.sectionFields.Single(x => x.fieldName == "Secret").isRequired);
        Assert.Equal("PASSWORD", loadedServer.sectionFields.Single(x => x.fieldName == "Secret").fieldType);
        Assert.Equal("TEXT", loaded.templateSections.Single(x => x.sectionName == "_DEFAULT_").sectionFields.Single().fieldType);

        // Renamed through the repository the control's Save uses.
        loaded.templateName = "Servers";
        await TemplatesRepos.updateItem(loaded);
        loaded = await reloadAsync(template.templateId);
        Assert.Equal("Servers", loaded.templateName);

        // After the delete the template is gone, and both row counts are back to what they were
        // before the test.
        await TemplatesManager.deleteTemplateAsync(loaded);
        Assert.Null(await TemplatesRepos.itemById(template.templateId));
        Assert.Equal(sectionsBefore, await TemplateSectionsRepos.itemsCount());
        Assert.Equal(fieldsBefore, await TemplateFieldsRepos.itemsCount());
    }
}
