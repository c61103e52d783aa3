/*
 * Declares the platform-invoke entry points for an unmanaged ECG algorithm library, plus one Win32
 * path call. ECGalg_Ctor writes a handle through its ref parameter, and the offline-analysis,
 * events, ST, variability and Dtor entry points each take an IntPtr handle as their first
 * argument. Most results come back as native pointers and counts written through ref parameters.
 * Callers pass managed delegates that the library can call back for sample data, progress and log
 * text.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ECGalgProc.Detection
{
	/// <summary>
	/// Zero means no error and every failure value is negative, so a value below zero can be tested
	/// as a failure without naming the case.
	/// </summary>
	public enum ECGalgErrors
	{
		ECGalg_NO_ERROR = 0,
		ECGalg_ABORT_BY_USER = -1,
		ECGalg_MCR_INIT_ERROR = -2,
		ECGalg_DLL_INIT_ERROR = -3,
		ECGalg_ILLEGAL_INPUT = -4,
		ECGalg_ECG_READ_FAILURE = -5,
		ECGalg_OUT_OF_MEMORY = -6,
		ECGalg_SOME_MCR_ERROR = -7,
		ECGalg_UNKNOWN_ERROR = -8
	}

	public static class NativeMethods
	{
		/// <summary>
		/// Win32 returns the characters written without the terminator, the buffer size needed
		/// (terminator included) when bufferSize is too small, or zero on failure, with the code
		/// then readable through Marshal.GetLastWin32Error. BestFitMapping off with
		/// ThrowOnUnmappableChar makes a path with characters outside the ANSI code page throw
		/// rather than be silently altered.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetShortPathName", CharSet = CharSet.Ansi, SetLastError = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		internal static extern int GetShortPathName([MarshalAs(UnmanagedType.LPStr)] string longPath, [MarshalAs(UnmanagedType.LPStr)] StringBuilder shortPath, int bufferSize);

		/// <summary>
		/// Each ECGalg import loads this DLL on its first call, and a library that cannot be found
		/// or loaded makes that call throw DllNotFoundException instead of returning a code. Cdecl
		/// must match the native exports or the stack is unbalanced.
		/// </summary>
		[DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_version", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int ECGalg_version(ref IntPtr version);

		/// <summary>
		/// Delegates passed as get_ecg_data and status_callback become function pointers, so the
		/// delegate objects must stay referenced while the library can call them or the garbage
		/// collector may free them. present_ecg_leads is a raw pointer, so its array must be
		/// pinned, for example with fixed, during the call.
		/// </summary>
		[DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_Ctor", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		internal static unsafe extern int ECGalg_Ctor(ref IntPtr handle, int sfreq, double att_fullscale, int channels, double high_pass_max_frequency, double high_pass_precission, uint batch_size, uint max_detection_length, int use_custom_filter, IntPtr custom_filter, int leads_count, IntPtr leads_enum, double QT_R_min, NativeMethods.GetDataCallback get_ecg_data, IntPtr info_for_get_data, int leads_for_ecg_selection, uint* present_ecg_leads, uint leads_names_count, NativeMethods.ProgressCallback status_callback, IntPtr info_for_status_callback, int block_signal);

		[DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_init_with_log", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int ECGalg_init_with_log(NativeMethods.LogCallback test_file_name, int leads_count);

		[DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_Dtor", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int ECGalg_Dtor(IntPtr handle);

		[DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_delete_array", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int ECGalg_delete_array(IntPtr array);

		[DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_terminate", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int ECGalg_terminate();

		/// <summary>
		/// The only import here that returns nothing, so there is no status to check after calling
		/// it.
		/// </summary>
		[DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_cancel", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		internal static extern void ECGalg_cancel();

		/// <summary>
		/// Results arrive as native pointers through the ref IntPtr parameters and as counts
		/// through the ref uint and ref int ones; the pointed data must be copied out, for example
		/// with Marshal.Copy, before managed code can use it.
		/// </summary>
		[DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_analyse_offline", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		internal static extern int ECGalg_analyse_offline(IntPtr handle, [In] [MarshalAs(UnmanagedType.LPStr)] string annotation_file_name, ref IntPtr sinus_positions, ref IntPtr qrs_positions, ref IntPtr labels, ref IntPtr signal_quality_classification, ref IntPtr hr_by_beats, ref IntPtr lead_fiducials, ref IntPtr lead_fiducials_class, ref IntPtr events_classification, ref IntPtr mark_type, ref uint sinus_count, ref uint qrs_count, ref uint mark_type_count, ref IntPtr hr_vector, ref IntPtr signal_quality_vector_cposp_level, ref IntPtr signal_quality_vector_cposp_features, ref int fiducials_leads_count_for_ecg_selection_actual, ref IntPtr fiducials_leads_for_ecg_selection, ref IntPtr qj_points, ref IntPtr tj_points);

		/// <summary>
		/// positions, labels and fiducials_leads_for_ecg_selection are read through raw pointers,
		/// so their arrays must stay pinned until the call returns.
		/// </summary>
		[DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_calculate_events", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		internal static unsafe extern int ECGalg_calculate_events(IntPtr handle, uint positions_count, uint* positions, byte* labels, uint fiducials_leads_for_selection_count, uint* fiducials_leads_for_ecg_selection, [In] [MarshalAs(UnmanagedType.LPStr)] string annotation_file_name, ref IntPtr event_classification, ref IntPtr signal_quality_vector_cposp_level, ref IntPtr signal_quality_vector_cposp_features, ref IntPtr hr_vector, ref IntPtr mark_type);

		[DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_test_error_messages", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int ECGalg_test_error_messages(int events_classification_count, int mark_type_count);

		[DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_rdannot", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		internal static extern int ECGalg_rdannot([In] [MarshalAs(UnmanagedType.LPStr)] string file_name, ref IntPtr byte_array, uint used_ids_count, ref IntPtr used_ids, [In] [MarshalAs(UnmanagedType.LPStr)] string additional_info, ref IntPtr pAuxNotes, ref IntPtr pSubtype, ref IntPtr pChan, ref IntPtr pNum, int use_annot_files);

		[DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_analyse_ST", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		internal static unsafe extern int ECGalg_analyse_ST(IntPtr handle, uint qrs_count, uint* qrs_positions, byte* classification, double* qj_times, double* tj_times, double* rrs_us, [In] [MarshalAs(UnmanagedType.LPStr)] string additional_info, ref IntPtr @class, ref IntPtr qj, ref IntPtr tj, ref IntPtr rr_delay, ref IntPtr rr_delay_count, ref double avr_hr, ref uint pp_count, ref IntPtr pp_counts, ref IntPtr pp_types);

		[DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_variability", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		internal static unsafe extern int ECGalg_variability(IntPtr handle, uint qrs_count, uint* qrs_positions, byte* qrs_class, int* qrs_amplitudes, byte is_construct_parameters_list, [In] [MarshalAs(UnmanagedType.LPStr)] string str_addon_info, ref IntPtr num_of_found_sections, ref IntPtr indx_start_sections, ref double avgHR30sec, ref double avgHRmaxdelt, ref uint qrs_numMax, ref IntPtr symvol_of_period, ref double avgHR30sec_f, ref double avgHRmaxdelt_f, ref uint qrs_numMax_f, ref IntPtr prop_varia_guideline);

		/// <summary>
		/// The bool is marshalled as one byte (I1) instead of the default four-byte Win32 BOOL.
		/// </summary>
		[DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_get_filter", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int ECGalg_get_filter(IntPtr filter, [MarshalAs(UnmanagedType.I1)] bool is_band, double f_1, double f_2, int count, ref IntPtr filter_coeff);

		/// <summary>
		/// data_in and data_out are raw ushort pointers, so both buffers must be pinned for the
		/// whole call.
		/// </summary>
		[DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_batch_filter", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		internal static unsafe extern int ECGalg_batch_filter(IntPtr ctrl_block, int channel, int leads, int samples, ushort* data_in, ushort* data_out);

		[DllImport("Dependences\\AlgLib\\ECGalg.dll", EntryPoint = "ECGalg_delete_filter", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
		internal static extern int ECGalg_delete_filter(IntPtr filter);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl, SetLastError = true)]
		internal unsafe delegate int GetDataCallback(IntPtr info_for_get_data, int first_sample, int samples_per_channel, ushort* ecg);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl, SetLastError = true)]
		internal delegate void ProgressCallback(IntPtr _this_or_null, double precentage);

		/// <summary>
		/// The native char pointer is copied into a managed string before the delegate runs, so the
		/// string stays usable after the callback returns.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl, SetLastError = true)]
		internal delegate int LogCallback([In] [MarshalAs(UnmanagedType.LPStr)] string str);
	}
}
