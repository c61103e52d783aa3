namespace VALLEVEX
{
    /// <summary>
    /// The program's update tool; in its demo mode the program runs as a prototype.
    /// </summary>
    internal static class UpdateTool
    {
        internal static bool Demo;
    }
}
