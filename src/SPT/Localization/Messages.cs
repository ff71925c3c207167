/*
 * Holds the plug-in's fixed English user-interface texts. Each text is returned by a static
 * method, except Cancel, which is a property and so is read without parentheses. Three of the
 * texts are composite format strings for string.Format: string.Format(ConfirmMessageFormat(), 3)
 * gives "Make each of the 3 contacts of the current list the primary contact of its company?". The
 * two link prompts differ only in their last words: the first speaks of the primary contacts, the
 * second of this primary contact.
 */
namespace SPT.Localization
{
    /// <summary>
    /// Texts of the plug-in's message boxes, tooltips and settings dialog.
    /// </summary>
    public static class Messages
    {
        public static string MessageBoxTitle() => "Primary Contact Tool";
        public static string SettingsTooltip() => "Primary contact settings";
        public static string LookupTooltip() => "Look up primary contacts";
        public static string SetPrimaryTooltip() => "Make each contact of the current list the primary contact of its company";
        public static string NoContactsMessage() => "The current contact list is empty.";
        /// <summary>Format: {0} the number of contacts in the current list.</summary>
        public static string ConfirmMessageFormat() => "Make each of the {0} contacts of the current list the primary contact of its company?";
        public static string ExcludedTablesPrompt() => "Link the records of the custom tables that are not excluded to the primary contacts too?";
        public static string ConfirmSetPrimaryPrompt() => "Link the records of the custom tables that are not excluded to this primary contact too?";
        public static string CompletionMessage() => "The primary contacts have been set.";
        /// <summary>Format: {0} the contact, {1} its company.</summary>
        public static string PrimaryContactSetFormat() => "{0} is now the primary contact of {1}.";
        /// <summary>Format: {0} the contact.</summary>
        public static string NoCompanyMessageFormat() => "{0} has no company.";
        public static string NoPrimaryContactsWarning() => "No primary contacts were found.";
        public static string GetTablesGroupText() => "Custom tables";
        public static string GetTablesInfoText() => "Tables whose records are not linked to the primary contact:";
        /// <summary>
        /// In Windows Forms the ampersand is not shown; it underlines the S and makes Alt+S press
        /// the button.
        /// </summary>
        public static string GetSaveButtonText() => "&Save";
        public static string Cancel => "Cancel";
        public static string GetOptionsGroupText() => "Options";
        public static string GetCaptionLabelText() => "Toolbar button caption:";
        public static string GetCopyRecordText() => "Hand the record manager of the primary contact on to its company and contacts";
        public static string GetFormText() => "Primary Contact Tool Settings";
    }
}
