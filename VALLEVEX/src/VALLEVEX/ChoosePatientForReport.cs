namespace VALLEVEX
{
    /// <summary>
    /// The patient choice for reports; in its demo mode the program runs as a prototype.
    /// </summary>
    internal static class ChoosePatientForReport
    {
        internal static bool Demo;
    }
}
