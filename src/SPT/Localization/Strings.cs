namespace SPT.Localization
{
    /// <summary>
    /// Texts of the plug-in's commands and of the find duplicates form.
    /// </summary>
    public static class Strings
    {
        public static string MakePrimaryContact => "Make Primary Contact";
        public static string FindDuplicates => "Find Duplicates";
        /// <summary>Format: {0} the primary contacts checked so far, {1} all primary contacts.</summary>
        public static string PrimaryContactsProgress => "{0} of {1} primary contacts";
        public static string AnErrorOccurred => "An error occurred: ";
        public static string NoDuplicateEmailAddressesFoundAmongPrimaryContacts => "No duplicate e-mail addresses were found among the primary contacts.";
        public static string FindDuplicatePrimaryContacts => "Find duplicate primary contacts";
        public static string PrimaryEMail => "E-mail";
    }
}
