namespace VALLEVEX.Test
{
    partial class PatientDialog
    {
        /// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
        static void PrepareDialog(object o) { }
    }
}
