namespace Presentation.Converters
{
    partial class DifferenceConverter
    {
        /// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
        static void RegisterInstance(object o) { }
    }
}
