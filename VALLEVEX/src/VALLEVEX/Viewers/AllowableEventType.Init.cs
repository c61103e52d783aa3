namespace VALLEVEX.Viewers
{
    public partial class AllowableEventType
    {
        /// <summary>Obfuscator-left start-up call of the constructors: there is nothing to prepare.</summary>
        static void jnh(object o) { }
    }
}
