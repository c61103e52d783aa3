using System.Runtime.CompilerServices;

namespace VALLEVEX.Data.Peripheral
{
    /// <summary>
    /// The NR recorder's printer database. Nothing in this program loads it, so a download has
    /// nothing to release first.
    /// </summary>
    internal static class NR_Printer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void UnloadPDB()
        {
        }
    }
}
