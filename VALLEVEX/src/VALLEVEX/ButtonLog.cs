using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace VALLEVEX
{
    /// <summary>
    /// Writes to the trace which buttons the user pressed.
    /// </summary>
    internal sealed class ButtonLog
    {
        internal static readonly ButtonLog Instance = new ButtonLog();

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Write(string buttonName)
        {
            Trace.WriteLine(buttonName);
        }
    }
}
