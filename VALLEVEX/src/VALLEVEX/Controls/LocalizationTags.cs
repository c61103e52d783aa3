namespace VALLEVEX.Controls
{
    /// <summary>
    /// Keys of the localized texts of the recorder preparation pages, each with the text used
    /// when the key is not found (the _DefaultValue member of the same name).
    /// </summary>
    public static class LocalizationTags
    {
        public const string Msg_Initializing = "Msg_Initializing";
        public const string Msg_Initializing_DefaultValue = "Initializing...";

        public const string Msg_ValidatingInformations = "Msg_ValidatingInformations";
        public const string Msg_ValidatingInformations_DefaultValue = "Validating information...";

        public const string Exception_CaptionDefaultValue = "Exception_CaptionDefaultValue";
        public const string Exception_CaptionDefaultValue_DefaultValue = "Error";

        public const string Controls_IdTextBox = "Controls_IdTextBox";
        public const string Controls_IdTextBox_DefaultValue = "Enter a valid ID";

        public const string Controls_FirstNameTextBox = "Controls_FirstNameTextBox";
        public const string Controls_FirstNameTextBox_DefaultValue = "Enter a valid first name";

        public const string Controls_LastNameTextBox = "Controls_LastNameTextBox";
        public const string Controls_LastNameTextBox_DefaultValue = "Enter a valid last name";

        public const string Controls_DOBTextBox = "Controls_DOBTextBox";
        public const string Controls_DOBTextBox_DefaultValue = "Enter a valid date of birth";

        public const string OneBottonOfFriendlyPopup_OkButton = "OK";
    }
}
