namespace VALLEVEX.IO.HLT
{
    public partial class Fileformat
    {
        /// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
        static void InitializeInstance(object o) { }
    }
}
