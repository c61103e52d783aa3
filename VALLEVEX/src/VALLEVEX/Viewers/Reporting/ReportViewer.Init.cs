namespace VALLEVEX.Viewers.Reporting
{
    public partial class ReportViewer
    {
        /// <summary>Obfuscator-left call in GenerateReport(bool, bool): nothing observable to do.</summary>
        static void oyc() { }
    }
}
