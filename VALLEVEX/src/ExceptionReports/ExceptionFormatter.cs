using System;
using System.Runtime.CompilerServices;

namespace ExceptionReports
{
    /// <summary>
    /// The text the trace keeps of an exception.
    /// </summary>
    internal static class ExceptionFormatter
    {
        /// <summary>
        /// Type, message and stack of the exception and of each inner exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string Format(this Exception exception)
        {
            return exception.ToString();
        }
    }
}
