namespace Graphics.BitmapExtensions
{
    partial class FullDisclosureWpfControl
    {
        /// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
        static void InitializeControl(object o) { }
    }
}
