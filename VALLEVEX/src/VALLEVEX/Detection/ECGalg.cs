/*
 * Declares cdecl callback delegate types for native ECG code: a log sink taking an ANSI string, a
 * sample fetcher and a progress reporter.
 */
using System;
using System.Runtime.InteropServices;

namespace VALLEVEX.Detection
{
    public static class ECGalg
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int alg_log_delegate([In] [MarshalAs(UnmanagedType.LPStr)] string str);

        /// <summary>
        /// Declared unsafe because ecg is a raw ushort pointer.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public unsafe delegate int get_data_delegate(IntPtr info_for_get_data, int first_sample, int samples_per_channel, ushort* ecg);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void report_progress_delegate(IntPtr _this_or_null, double precentage);
    }
}
