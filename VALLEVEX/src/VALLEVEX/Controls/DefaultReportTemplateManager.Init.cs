namespace VALLEVEX.Controls
{
    public partial class DefaultReportTemplateManager
    {
        /// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
        static void RegisterInstance(object o) { }
    }
}
