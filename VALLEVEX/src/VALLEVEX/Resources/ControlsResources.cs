namespace VALLEVEX.Resources
{
    /// <summary>
    /// Keys of the localized texts of the controls, each paired with the text used when the key
    /// is not found.
    /// </summary>
    public static class ControlsResources
    {
        public static class TextResources
        {
            public const string SectionControls = "Controls_TextNoTrustOnDirectory";
            public const string TextNoTrustOnDirectory = "There is no write access to this folder.";
        }

        public static class MessageDialogs
        {
            public const string SectionDialogs = "Dialogs_DialogExceptionTitle";
            public const string DialogExceptionTitle = "Error";
        }
    }
}
