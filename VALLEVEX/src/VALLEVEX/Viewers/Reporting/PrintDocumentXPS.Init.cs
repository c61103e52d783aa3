namespace VALLEVEX.Viewers.Reporting
{
    public partial class PrintDocumentXPS
    {
        /// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
        static void InitializeInstance(object o) { }
    }
}
