namespace VALLEVEX.Controls
{
    public partial class DatePickerHelper
    {
        /// <summary>Obfuscator-left start-up call of the constructor: there is nothing to prepare.</summary>
        static void InitializeInstance(object o) { }
    }
}
