namespace EcgReport.Viewers.Reporting
{
    public partial class ReportPaginator
    {
        /// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
        static void oft(object o) { }
    }
}
