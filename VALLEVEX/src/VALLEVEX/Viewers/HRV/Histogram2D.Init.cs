namespace VALLEVEX.Viewers.HRV
{
    public partial class Histogram2D
    {
        /// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
        static void PrepareComponent(object o) { }
    }
}
