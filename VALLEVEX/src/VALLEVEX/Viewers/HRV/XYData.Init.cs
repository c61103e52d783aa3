namespace VALLEVEX.Viewers.HRV
{
    public partial class XYData
    {
        /// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
        static void knc(object o) { }
    }
}
