namespace VALLEVEX.Viewers
{
    public partial class CompatibilityEventTypeFactory
    {
        /// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
        static void jme(object o) { }
    }
}
