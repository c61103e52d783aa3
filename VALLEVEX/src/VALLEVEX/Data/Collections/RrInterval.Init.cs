namespace VALLEVEX.Data.Collections
{
    public partial class RrInterval
    {
        /// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
        static void ksd(object o) { }
    }
}
