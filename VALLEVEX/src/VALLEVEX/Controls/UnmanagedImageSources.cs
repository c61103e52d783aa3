using System.Drawing;

namespace VALLEVEX.Controls
{
    /// <summary>
    /// Icons taken from the system, for messages built in code.
    /// </summary>
    public static class UnmanagedImageSources
    {
        public static Icon HighPriorityMessageIcon
        {
            get { return SystemIcons.Exclamation; }
        }
    }
}
