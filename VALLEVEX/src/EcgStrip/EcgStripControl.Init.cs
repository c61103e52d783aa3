namespace EcgStrip
{
    internal partial class EcgStripControl
    {
        /// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
        static void jfn(object o) { }
    }
}
