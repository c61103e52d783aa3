namespace VALLEVEX.Viewers.TemplatesViewer
{
    partial class TemplatesViewer
    {
        /// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
        static void rif(object o) { }
    }
}
