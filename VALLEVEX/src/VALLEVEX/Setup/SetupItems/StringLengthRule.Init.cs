namespace VALLEVEX.Setup.SetupItems
{
    public partial class StringLengthRule
    {
        /// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
        static void iuk(object o) { }
    }
}
