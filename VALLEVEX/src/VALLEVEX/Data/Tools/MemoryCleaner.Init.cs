namespace VALLEVEX.Data.Tools
{
    public partial class MemoryCleaner
    {
        /// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
        static void InitializeManagedThread(object o) { }
    }
}
