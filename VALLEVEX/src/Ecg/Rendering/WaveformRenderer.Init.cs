namespace Ecg.Rendering
{
    internal partial class WaveformRenderer
    {
        /// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
        static void Initialize(object o) { }
    }
}
