using System.Runtime.CompilerServices;

namespace VALLEVEX
{
    /// <summary>
    /// How the setup names stored records.
    /// </summary>
    internal static class NameHelper
    {
        /// <summary>True when records are named by the patient ID, false when by the name.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetSimpleSetupName(VALLEVEX.Data.Report.Setup setup)
        {
            return setup.SetFileNameByID;
        }
    }
}
