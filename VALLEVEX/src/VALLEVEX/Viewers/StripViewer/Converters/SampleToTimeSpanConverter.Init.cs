namespace VALLEVEX.Viewers.StripViewer.Converters
{
    public partial class SampleToTimeSpanConverter
    {
        /// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
        static void RegisterInstance(object o) { }
    }
}
