namespace VALLEVEX.Controls
{
    public partial class FriendlyPopup
    {
        /// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
        static void InitializePopup(object o) { }
    }
}
