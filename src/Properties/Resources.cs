/*
 * Exposes the application's localized text as static string properties, each reading one named
 * entry through a single shared ResourceManager. The ResourceManager property builds the manager
 * on first access from a fixed base name and the assembly that holds this type. Every string
 * property then calls GetString with its own key and the shared resourceCulture. Setting Culture
 * changes the culture used by all later lookups, for every caller, because the field is static.
 * Leaving it null lets the manager use the calling thread's UI culture. No call order is required,
 * since reading any property first triggers creation of the manager.
 */
namespace PasswordManager.Properties {
/// <summary>
/// With Just My Code enabled, DebuggerNonUserCode makes the debugger treat these members as
/// non-user code and step over them.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
public class Resources {
    /// <summary>
    /// Cached manager, null until the first read of ResourceManager; every string property goes
    /// through that getter, so this field is filled by whichever key is looked up first.
    /// </summary>
    private static global::System.Resources.ResourceManager resourceMan;
    /// <summary>
    /// Culture override for all lookups, null by default, in which case GetString uses the current
    /// thread's CurrentUICulture; being static, one value is shared by all threads and callers.
    /// </summary>
    private static global::System.Globalization.CultureInfo resourceCulture;
    /// <summary>
    /// Suppresses analysis rule CA1811, which would otherwise report the constructor below as
    /// uncalled private code.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal Resources() { }
    /// <summary>
    /// EditorBrowsable Advanced hides this member from default completion lists in editors that
    /// honour it, leaving the string properties as the usual entry point.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::System.Resources.ResourceManager ResourceManager {
        get {
            // The null check builds the manager once and reuses it afterwards, so the resource
            // sets it loads stay cached inside that one manager across all property reads.
            if (resourceMan == null) {
                // The base name must match the embedded resource's manifest name. If it does not,
                // the first GetString call throws MissingManifestResourceException instead of
                // returning null. Satellite assemblies for other cultures are located relative to
                // this type's assembly.
                resourceMan = new global::System.Resources.ResourceManager("PasswordManager.Properties.Resources", typeof(Resources).Assembly);
            }
            return resourceMan;
        }
    }
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    public static global::System.Globalization.CultureInfo Culture { get { return resourceCulture; } set { resourceCulture = value; } }
    /// <summary>
    /// Each property performs a fresh GetString call on every read and stores nothing in this
    /// class, so a change to Culture takes effect on the next access. A key absent from every
    /// culture in the fallback chain, including the neutral resources, yields null rather than an
    /// exception.
    /// </summary>
    public static string AppCodeName { get { return ResourceManager.GetString("AppCodeName", resourceCulture); } }
    public static string AppCodeNamePlatform { get { return ResourceManager.GetString("AppCodeNamePlatform", resourceCulture); } }
    public static string AppTitle { get { return ResourceManager.GetString("AppTitle", resourceCulture); } }
    /// <summary>
    /// Keys are matched by exact, case-sensitive name because the manager's IgnoreCase stays false.
    /// The string literal in each getter must therefore stay character-for-character identical to
    /// the stored entry name.
    /// </summary>
    public static string button_AddField { get { return ResourceManager.GetString("button_AddField", resourceCulture); } }
    public static string button_AddSection { get { return ResourceManager.GetString("button_AddSection", resourceCulture); } }
    public static string button_Browse { get { return ResourceManager.GetString("button_Browse", resourceCulture); } }
    public static string button_Cancel { get { return ResourceManager.GetString("button_Cancel", resourceCulture); } }
    public static string button_ChangePassword { get { return ResourceManager.GetString("button_ChangePassword", resourceCulture); } }
    public static string button_Close { get { return ResourceManager.GetString("button_Close", resourceCulture); } }
    public static string button_Create { get { return ResourceManager.GetString("button_Create", resourceCulture); } }
    public static string button_CreateNewFile { get { return ResourceManager.GetString("button_CreateNewFile", resourceCulture); } }
    public static string button_Deactivate { get { return ResourceManager.GetString("button_Deactivate", resourceCulture); } }
    public static string button_Deleted { get { return ResourceManager.GetString("button_Deleted", resourceCulture); } }
    public static string button_EnterCode { get { return ResourceManager.GetString("button_EnterCode", resourceCulture); } }
    public static string button_Favorites { get { return ResourceManager.GetString("button_Favorites", resourceCulture); } }
    public static string button_Later { get { return ResourceManager.GetString("button_Later", resourceCulture); } }
    public static string button_OK { get { return ResourceManager.GetString("button_OK", resourceCulture); } }
    public static string button_OpenFile { get { return ResourceManager.GetString("button_OpenFile", resourceCulture); } }
    public static string button_Purchase { get { return ResourceManager.GetString("button_Purchase", resourceCulture); } }
    public static string button_Register { get { return ResourceManager.GetString("button_Register", resourceCulture); } }
    public static string button_Save { get { return ResourceManager.GetString("button_Save", resourceCulture); } }
    public static string button_Settings { get { return ResourceManager.GetString("button_Settings", resourceCulture); } }
    /// <summary>
    /// If an entry under one of these keys held a non-string resource such as an image, GetString
    /// would throw InvalidOperationException instead of returning a value.
    /// </summary>
    public static string error_ActivationKeyWrong { get { return ResourceManager.GetString("error_ActivationKeyWrong", resourceCulture); } }
    public static string error_ConfirmPassword { get { return ResourceManager.GetString("error_ConfirmPassword", resourceCulture); } }
    public static string error_FileNotFound { get { return ResourceManager.GetString("error_FileNotFound", resourceCulture); } }
    public static string error_FillRequiredFields { get { return ResourceManager.GetString("error_FillRequiredFields", resourceCulture); } }
    public static string error_PasswordsNotEqual { get { return ResourceManager.GetString("error_PasswordsNotEqual", resourceCulture); } }
    public static string error_PathToDb { get { return ResourceManager.GetString("error_PathToDb", resourceCulture); } }
    public static string error_TypePasswordForFile { get { return ResourceManager.GetString("error_TypePasswordForFile", resourceCulture); } }
    public static string error_WrongPassword { get { return ResourceManager.GetString("error_WrongPassword", resourceCulture); } }
    /// <summary>
    /// These properties return culture-dependent display text read from resources, so any
    /// comparison against their values gives different results when Culture changes.
    /// </summary>
    public static string fieldType_Address { get { return ResourceManager.GetString("fieldType_Address", resourceCulture); } }
    public static string fieldType_BinaryFile { get { return ResourceManager.GetString("fieldType_BinaryFile", resourceCulture); } }
    public static string fieldType_Date { get { return ResourceManager.GetString("fieldType_Date", resourceCulture); } }
    public static string fieldType_Email { get { return ResourceManager.GetString("fieldType_Email", resourceCulture); } }
    public static string fieldType_MonthYear { get { return ResourceManager.GetString("fieldType_MonthYear", resourceCulture); } }
    public static string fieldType_Password { get { return ResourceManager.GetString("fieldType_Password", resourceCulture); } }
    public static string fieldType_Phone { get { return ResourceManager.GetString("fieldType_Phone", resourceCulture); } }
    public static string fieldType_Text { get { return ResourceManager.GetString("fieldType_Text", resourceCulture); } }
    public static string fieldType_URL { get { return ResourceManager.GetString("fieldType_URL", resourceCulture); } }
    /// <summary>
    /// Paired keys such as label_Digits and label_DigitsSet are independent entries: each getter
    /// reads only its own key, and either can be missing for a culture while the other is present.
    /// </summary>
    public static string label_Ambiguous { get { return ResourceManager.GetString("label_Ambiguous", resourceCulture); } }
    public static string label_AmbiguousSet { get { return ResourceManager.GetString("label_AmbiguousSet", resourceCulture); } }
    public static string label_Backups { get { return ResourceManager.GetString("label_Backups", resourceCulture); } }
    public static string label_Brackets { get { return ResourceManager.GetString("label_Brackets", resourceCulture); } }
    public static string label_BracketsSet { get { return ResourceManager.GetString("label_BracketsSet", resourceCulture); } }
    public static string label_ConfirmPassword { get { return ResourceManager.GetString("label_ConfirmPassword", resourceCulture); } }
    public static string label_Description { get { return ResourceManager.GetString("label_Description", resourceCulture); } }
    public static string label_Digits { get { return ResourceManager.GetString("label_Digits", resourceCulture); } }
    public static string label_DigitsSet { get { return ResourceManager.GetString("label_DigitsSet", resourceCulture); } }
    public static string label_Email { get { return ResourceManager.GetString("label_Email", resourceCulture); } }
    public static string label_GroupName { get { return ResourceManager.GetString("label_GroupName", resourceCulture); } }
    public static string label_Key { get { return ResourceManager.GetString("label_Key", resourceCulture); } }
    public static string label_Length { get { return ResourceManager.GetString("label_Length", resourceCulture); } }
    public static string label_Lowercase { get { return ResourceManager.GetString("label_Lowercase", resourceCulture); } }
    public static string label_LowercaseSet { get { return ResourceManager.GetString("label_LowercaseSet", resourceCulture); } }
    public static string label_Name { get { return ResourceManager.GetString("label_Name", resourceCulture); } }
    public static string label_NewPassword { get { return ResourceManager.GetString("label_NewPassword", resourceCulture); } }
    public static string label_Notes { get { return ResourceManager.GetString("label_Notes", resourceCulture); } }
    public static string label_Password { get { return ResourceManager.GetString("label_Password", resourceCulture); } }
    public static string label_ParentFolder { get { return ResourceManager.GetString("label_ParentFolder", resourceCulture); } }
    public static string label_Path { get { return ResourceManager.GetString("label_Path", resourceCulture); } }
    public static string label_Required { get { return ResourceManager.GetString("label_Required", resourceCulture); } }
    public static string label_Section { get { return ResourceManager.GetString("label_Section", resourceCulture); } }
    public static string label_Special { get { return ResourceManager.GetString("label_Special", resourceCulture); } }
    public static string label_SpecialSet { get { return ResourceManager.GetString("label_SpecialSet", resourceCulture); } }
    public static string label_TemplateName { get { return ResourceManager.GetString("label_TemplateName", resourceCulture); } }
    public static string label_Templates { get { return ResourceManager.GetString("label_Templates", resourceCulture); } }
    public static string label_Type { get { return ResourceManager.GetString("label_Type", resourceCulture); } }
    public static string label_Uppercase { get { return ResourceManager.GetString("label_Uppercase", resourceCulture); } }
    public static string label_UppercaseSet { get { return ResourceManager.GetString("label_UppercaseSet", resourceCulture); } }
    public static string label_Value { get { return ResourceManager.GetString("label_Value", resourceCulture); } }
    public static string label_Values { get { return ResourceManager.GetString("label_Values", resourceCulture); } }
    public static string label_Version { get { return ResourceManager.GetString("label_Version", resourceCulture); } }
    /// <summary>
    /// Names like menu_File_Exit are single flat keys; the underscores carry no hierarchy, and the
    /// lookup treats the whole string as one name.
    /// </summary>
    public static string menu_AddFavorites { get { return ResourceManager.GetString("menu_AddFavorites", resourceCulture); } }
    public static string menu_AddFolder { get { return ResourceManager.GetString("menu_AddFolder", resourceCulture); } }
    public static string menu_AddItem { get { return ResourceManager.GetString("menu_AddItem", resourceCulture); } }
    public static string menu_DeleteItem { get { return ResourceManager.GetString("menu_DeleteItem", resourceCulture); } }
    public static string menu_DuplicateItem { get { return ResourceManager.GetString("menu_DuplicateItem", resourceCulture); } }
    public static string menu_EditItem { get { return ResourceManager.GetString("menu_EditItem", resourceCulture); } }
    public static string menu_File { get { return ResourceManager.GetString("menu_File", resourceCulture); } }
    public static string menu_File_Exit { get { return ResourceManager.GetString("menu_File_Exit", resourceCulture); } }
    public static string menu_File_Import { get { return ResourceManager.GetString("menu_File_Import", resourceCulture); } }
    public static string menu_File_Lock { get { return ResourceManager.GetString("menu_File_Lock", resourceCulture); } }
    public static string menu_Help { get { return ResourceManager.GetString("menu_Help", resourceCulture); } }
    public static string menu_Help_About { get { return ResourceManager.GetString("menu_Help_About", resourceCulture); } }
    public static string menu_Help_Activate { get { return ResourceManager.GetString("menu_Help_Activate", resourceCulture); } }
    public static string menu_Help_Deactivate { get { return ResourceManager.GetString("menu_Help_Deactivate", resourceCulture); } }
    public static string menu_Help_WebSite { get { return ResourceManager.GetString("menu_Help_WebSite", resourceCulture); } }
    public static string menu_OpenInNewWindow { get { return ResourceManager.GetString("menu_OpenInNewWindow", resourceCulture); } }
    public static string menu_Tools { get { return ResourceManager.GetString("menu_Tools", resourceCulture); } }
    public static string menu_Tools_PassGenerator { get { return ResourceManager.GetString("menu_Tools_PassGenerator", resourceCulture); } }
    public static string menu_Tools_Settings { get { return ResourceManager.GetString("menu_Tools_Settings", resourceCulture); } }
    /// <summary>
    /// Key names are passed verbatim, including message_ActiovationKey. Renaming the property alone
    /// leaves the lookup unchanged, while editing the literal requires the resource entry to be
    /// renamed to match.
    /// </summary>
    public static string message_ActivationComplete { get { return ResourceManager.GetString("message_ActivationComplete", resourceCulture); } }
    public static string message_ActiovationKey { get { return ResourceManager.GetString("message_ActiovationKey", resourceCulture); } }
    public static string message_trial_expired_to_use_continue_need_purchase { get { return ResourceManager.GetString("message_trial_expired_to_use_continue_need_purchase", resourceCulture); } }
    public static string MessageChangePasswordComplete { get { return ResourceManager.GetString("MessageChangePasswordComplete", resourceCulture); } }
    public static string MessageEnterConfirmPassword { get { return ResourceManager.GetString("MessageEnterConfirmPassword", resourceCulture); } }
    public static string MessageEnterNewPassword { get { return ResourceManager.GetString("MessageEnterNewPassword", resourceCulture); } }
    public static string MessageNewPasswordIsOldPassword { get { return ResourceManager.GetString("MessageNewPasswordIsOldPassword", resourceCulture); } }
    public static string MessagePasswordsNotEqual { get { return ResourceManager.GetString("MessagePasswordsNotEqual", resourceCulture); } }
    /// <summary>
    /// OrderUrl is read from the resource table like any text entry, so a culture-specific entry
    /// can override it, with the neutral entry used when none exists for the active culture.
    /// </summary>
    public static string OrderUrl { get { return ResourceManager.GetString("OrderUrl", resourceCulture); } }
    public static string PleaseFillAllTheRequiredFields { get { return ResourceManager.GetString("PleaseFillAllTheRequiredFields", resourceCulture); } }
    public static string PleaseSelectTemplateFromList { get { return ResourceManager.GetString("PleaseSelectTemplateFromList", resourceCulture); } }
    /// <summary>
    /// Each getter returns the raw stored text; nothing here inserts values, so any placeholders
    /// inside an entry must be filled by the caller before display.
    /// </summary>
    public static string QuestionChangePassword { get { return ResourceManager.GetString("QuestionChangePassword", resourceCulture); } }
    public static string QuestionDeleteField { get { return ResourceManager.GetString("QuestionDeleteField", resourceCulture); } }
    public static string QuestionDeleteGroup { get { return ResourceManager.GetString("QuestionDeleteGroup", resourceCulture); } }
    public static string QuestionDeleteItem { get { return ResourceManager.GetString("QuestionDeleteItem", resourceCulture); } }
    public static string QuestionDeleteSection { get { return ResourceManager.GetString("QuestionDeleteSection", resourceCulture); } }
    public static string QuestionDeleteTemplate { get { return ResourceManager.GetString("QuestionDeleteTemplate", resourceCulture); } }
    /// <summary>
    /// Questrion_DeactivateThisCopy is requested under exactly that spelling; the property name and
    /// the key literal are the same string and must change together.
    /// </summary>
    public static string Questrion_DeactivateThisCopy { get { return ResourceManager.GetString("Questrion_DeactivateThisCopy", resourceCulture); } }
    public static string RegisteredTo { get { return ResourceManager.GetString("RegisteredTo", resourceCulture); } }
    /// <summary>
    /// Every key, whatever its prefix, is served by the same ResourceManager and resourceCulture;
    /// the prefixes only group names and do not affect the lookup.
    /// </summary>
    public static string section_Tags { get { return ResourceManager.GetString("section_Tags", resourceCulture); } }
    public static string section_Vault { get { return ResourceManager.GetString("section_Vault", resourceCulture); } }
    public static string text_ChangeDbPath { get { return ResourceManager.GetString("text_ChangeDbPath", resourceCulture); } }
    public static string text_Copied { get { return ResourceManager.GetString("text_Copied", resourceCulture); } }
    public static string text_CopyToClipboard { get { return ResourceManager.GetString("text_CopyToClipboard", resourceCulture); } }
    public static string text_create_new { get { return ResourceManager.GetString("text_create_new", resourceCulture); } }
    public static string text_EmailExample { get { return ResourceManager.GetString("text_EmailExample", resourceCulture); } }
    public static string text_ItemSorted { get { return ResourceManager.GetString("text_ItemSorted", resourceCulture); } }
    public static string text_ItemSorted_byTitle { get { return ResourceManager.GetString("text_ItemSorted_byTitle", resourceCulture); } }
    public static string text_KeyExample { get { return ResourceManager.GetString("text_KeyExample", resourceCulture); } }
    public static string text_Loading { get { return ResourceManager.GetString("text_Loading", resourceCulture); } }
    public static string text_or { get { return ResourceManager.GetString("text_or", resourceCulture); } }
    public static string text_SaveFileAs { get { return ResourceManager.GetString("text_SaveFileAs", resourceCulture); } }
    public static string text_SelectTemplateForNewRecord { get { return ResourceManager.GetString("text_SelectTemplateForNewRecord", resourceCulture); } }
    public static string text_ShowHidePassword { get { return ResourceManager.GetString("text_ShowHidePassword", resourceCulture); } }
    public static string text_ShowInLargeType { get { return ResourceManager.GetString("text_ShowInLargeType", resourceCulture); } }
    public static string text_Thanks_Body { get { return ResourceManager.GetString("text_Thanks_Body", resourceCulture); } }
    public static string text_Thanks_Title { get { return ResourceManager.GetString("text_Thanks_Title", resourceCulture); } }
    public static string text_Yes { get { return ResourceManager.GetString("text_Yes", resourceCulture); } }
    /// <summary>
    /// Like every other entry, TextCopyright and TextUrlWebSite can differ per culture, with the
    /// neutral value used for any culture that lacks its own.
    /// </summary>
    public static string TextCopyright { get { return ResourceManager.GetString("TextCopyright", resourceCulture); } }
    public static string TextUrlWebSite { get { return ResourceManager.GetString("TextUrlWebSite", resourceCulture); } }
    public static string ToolTip_AddCategory { get { return ResourceManager.GetString("ToolTip_AddCategory", resourceCulture); } }
    public static string ToolTip_AddFavorites { get { return ResourceManager.GetString("ToolTip_AddFavorites", resourceCulture); } }
    public static string ToolTip_AddField { get { return ResourceManager.GetString("ToolTip_AddField", resourceCulture); } }
    public static string ToolTip_AddFolder { get { return ResourceManager.GetString("ToolTip_AddFolder", resourceCulture); } }
    public static string ToolTip_AddItem { get { return ResourceManager.GetString("ToolTip_AddItem", resourceCulture); } }
    public static string ToolTip_AddTemplate { get { return ResourceManager.GetString("ToolTip_AddTemplate", resourceCulture); } }
    public static string ToolTip_CommaSeparatedList { get { return ResourceManager.GetString("ToolTip_CommaSeparatedList", resourceCulture); } }
    public static string ToolTip_CopyToClipboard { get { return ResourceManager.GetString("ToolTip_CopyToClipboard", resourceCulture); } }
    public static string ToolTip_Delete { get { return ResourceManager.GetString("ToolTip_Delete", resourceCulture); } }
    public static string ToolTip_DeleteSection { get { return ResourceManager.GetString("ToolTip_DeleteSection", resourceCulture); } }
    public static string ToolTip_DeleteSelectedTemplate { get { return ResourceManager.GetString("ToolTip_DeleteSelectedTemplate", resourceCulture); } }
    public static string ToolTip_Duplicate { get { return ResourceManager.GetString("ToolTip_Duplicate", resourceCulture); } }
    public static string ToolTip_EditItem { get { return ResourceManager.GetString("ToolTip_EditItem", resourceCulture); } }
    /// <summary>
    /// tooltip_Lock and tooltip_ToggleTheme use a different prefix casing from the ToolTip_ keys
    /// around them; because lookup is case-sensitive, they must be requested exactly as written.
    /// </summary>
    public static string tooltip_Lock { get { return ResourceManager.GetString("tooltip_Lock", resourceCulture); } }
    public static string ToolTip_MoveDown { get { return ResourceManager.GetString("ToolTip_MoveDown", resourceCulture); } }
    public static string ToolTip_MoveUp { get { return ResourceManager.GetString("ToolTip_MoveUp", resourceCulture); } }
    public static string ToolTip_NewPassword { get { return ResourceManager.GetString("ToolTip_NewPassword", resourceCulture); } }
    public static string ToolTip_OpenInNewWindow { get { return ResourceManager.GetString("ToolTip_OpenInNewWindow", resourceCulture); } }
    public static string ToolTip_Placeholder { get { return ResourceManager.GetString("ToolTip_Placeholder", resourceCulture); } }
    public static string ToolTip_ShowHistory { get { return ResourceManager.GetString("ToolTip_ShowHistory", resourceCulture); } }
    public static string tooltip_ToggleTheme { get { return ResourceManager.GetString("tooltip_ToggleTheme", resourceCulture); } }
    public static string UnregisteredVersion { get { return ResourceManager.GetString("UnregisteredVersion", resourceCulture); } }
    /// <summary>
    /// Uppercase is a separate key from label_Uppercase and label_UppercaseSet, and each of the
    /// three getters reads only its own entry.
    /// </summary>
    public static string Uppercase { get { return ResourceManager.GetString("Uppercase", resourceCulture); } }
    /// <summary>
    /// While Culture is null, each read uses the calling thread's UI culture at that moment, so the
    /// same property can return different text on threads whose UI cultures differ.
    /// </summary>
    public static string window_EditItem { get { return ResourceManager.GetString("window_EditItem", resourceCulture); } }
    public static string window_Group { get { return ResourceManager.GetString("window_Group", resourceCulture); } }
    public static string window_NewItem { get { return ResourceManager.GetString("window_NewItem", resourceCulture); } }
    public static string window_PasswordGenerator { get { return ResourceManager.GetString("window_PasswordGenerator", resourceCulture); } }
    public static string window_Register { get { return ResourceManager.GetString("window_Register", resourceCulture); } }
    public static string window_Settings { get { return ResourceManager.GetString("window_Settings", resourceCulture); } }
    public static string window_TrialWindow { get { return ResourceManager.GetString("window_TrialWindow", resourceCulture); } }
}
}
