namespace VALLEVEX.Viewers.TemplatesViewer.Controls
{
    partial class ItemTemplateControl
    {
        /// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
        static void InitializeControl(object o) { }
    }
}
