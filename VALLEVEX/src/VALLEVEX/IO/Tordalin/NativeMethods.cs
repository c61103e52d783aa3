/*
 * Declares P/Invoke bindings to a native ECG record library at Dependences\ECGLIB\ECGLib.dll,
 * covering records, their directory tree, signal streams, annotation streams and single
 * annotations. Native objects come back as opaque IntPtr or void* handles and are passed down a
 * chain: a record handle feeds DirectoryOpen and SignalStreamOpen/Create, and a signal stream
 * handle feeds AnnotationStreamOpen. Each Open or Create here has a matching Close declared beside
 * it. Error state is queried separately through GetLastError, GetLastErrorString and ClearError.
 * Every import uses Cdecl, so the managed caller removes the arguments from the stack after each
 * call.
 */
using System;
using System.Runtime.InteropServices;

namespace VALLEVEX.IO.Tordalin
{
	/// <summary>
	/// Holds only static extern declarations and no state. Calls pass straight into the DLL with no
	/// managed argument checks, so a null or already closed handle reaches native code unchanged.
	/// </summary>
	public class NativeMethods
	{

		/// <summary>
		/// The uint code has the same type that ECGLIB_RecordIsPotentiallyRepairable takes, so a
		/// code read here can be passed straight to it before deciding whether to call
		/// ECGLIB_RecordRepair.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll",CallingConvention = CallingConvention.Cdecl)]
		public static extern uint ECGLIB_GetLastError();

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll",CallingConvention = CallingConvention.Cdecl)]
		public static extern void ECGLIB_ClearError();

		/// <summary>
		/// Returned as IntPtr rather than string because a string return would make the marshaller
		/// free the native buffer with CoTaskMemFree. The caller copies the text with
		/// Marshal.PtrToStringAnsi and leaves the memory with the library.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention=CallingConvention.Cdecl)]
		public static extern IntPtr ECGLIB_GetLastErrorString();

		/// <summary>
		/// LPStr converts Filename to a null-terminated ANSI copy that lives only for this call. A
		/// null string is passed as a null pointer.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr ECGLIB_RecordOpen([MarshalAs(UnmanagedType.LPStr), In] string Filename, byte Mode);

		/// <summary>
		/// Same export as ECGLIB_RecordOpen. C# cannot overload on return type alone, and both
		/// declarations take the same parameters. EntryPoint therefore binds this differently named
		/// method to the same native function, returning a raw void* instead of IntPtr.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", EntryPoint = "ECGLIB_RecordOpen", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe void* _ECGLIB_RecordOpen([MarshalAs(UnmanagedType.LPStr), In] String Filename, byte Mode);

		/// <summary>
		/// Adds EncryptionMode and two key strings to the plain open. Each key is marshalled the
		/// same way as Filename.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr ECGLIB_RecordOpenEx([MarshalAs(UnmanagedType.LPStr), In] string Filename, byte Mode, ushort EncryptionMode, [MarshalAs(UnmanagedType.LPStr), In] string EKey, [MarshalAs(UnmanagedType.LPStr), In] string DKey);

		/// <summary>
		/// Uses the same EntryPoint rename as _ECGLIB_RecordOpen so the pointer-returning form can
		/// coexist with the IntPtr form.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", EntryPoint = "ECGLIB_RecordOpenEx", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe void* _ECGLIB_RecordOpenEx([MarshalAs(UnmanagedType.LPStr), In] string Filename, byte Mode, ushort EncryptionMode, [MarshalAs(UnmanagedType.LPStr), In] string EKey, [MarshalAs(UnmanagedType.LPStr), In] string DKey);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int ECGLIB_RecordClose(IntPtr Record);

		/// <summary>
		/// Overloads by parameter type, so both handle styles reach the one export. A handle from
		/// _ECGLIB_RecordOpen or _ECGLIB_RecordOpenEx closes through this form.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe int ECGLIB_RecordClose(void* Record);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint ECGLIB_RecordGetNumberOfSignalStreams(IntPtr Record);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int ECGLIB_RecordIsPotentiallyRepairable(uint err);

		/// <summary>
		/// The delegate is marshalled as a function pointer that the runtime keeps valid only for
		/// the duration of this call. If native code kept it afterward, the delegate would have to
		/// be held alive by the caller. Context is passed through as an untyped pointer.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint ECGLIB_RecordRepair([MarshalAs(UnmanagedType.LPStr), In] string Filename, ProgressCallbackDelegate ProgressCallback, IntPtr Context);

		/// <summary>
		/// Takes a record handle. The returned directory handle is released with
		/// ECGLIB_DirectoryClose, not ECGLIB_RecordClose.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr ECGLIB_DirectoryOpen(IntPtr Record);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void ECGLIB_DirectoryClose(IntPtr Dir);

		/// <summary>
		/// Returns a native string pointer for the same reason as ECGLIB_GetLastErrorString.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr ECGLIB_DirectoryGetName(IntPtr Dir);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern ushort ECGLIB_DirectoryGetFlags(IntPtr Dir);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int ECGLIB_DirectoryNext(IntPtr Dir);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int ECGLIB_DirectoryRight(IntPtr Dir);

		/// <summary>
		/// Resolution and NumberOfChannels are bytes, so each is limited to 255. If
		/// SampleRateX65536 holds the rate times 65536, as its name states, then 250 Hz is passed
		/// as 16384000, and the uint range caps the rate just under 65536 Hz.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr ECGLIB_SignalStreamCreate(IntPtr Record, [MarshalAs(UnmanagedType.LPStr), In] string StreamName, uint SampleRateX65536, byte Resolution, byte NumberOfChannels, uint CodecID, uint MaxError,
					 uint MaxCompressedDataBytes, uint MaxNumberOfSamples, byte Mode);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention=CallingConvention.Cdecl)]
		public static extern IntPtr ECGLIB_SignalStreamOpen(IntPtr Record, [MarshalAs(UnmanagedType.LPStr), In] string StreamName, byte Mode);
		/// <summary>
		/// A pointer-typed overload of the IntPtr form. Because the parameter types differ, no
		/// EntryPoint rename is needed.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe void* ECGLIB_SignalStreamOpen(void* Record, [MarshalAs(UnmanagedType.LPStr), In] string StreamName, byte Mode);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int ECGLIB_SignalStreamClose(IntPtr SignalStream);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe int ECGLIB_SignalStreamClose(void* SignalStream);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int ECGLIB_SignalStreamGetNumberOfAnnotationStreams(IntPtr SignalStream);

		/// <summary>
		/// Buffer is a raw pointer, so the caller must supply pinned, fixed or stackalloc memory
		/// that stays in place for the whole call. Nothing on the managed side checks that it holds
		/// Count elements.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe int ECGLIB_SignalStreamRead(IntPtr SignalStream, ushort* Buffer, int Count);

		/// <summary>
		/// A blittable ushort[] is pinned by the marshaller and passed as a pointer to its first
		/// element for the duration of the call. This is unlike Read, which takes a raw pointer.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention=CallingConvention.Cdecl)]
		public static extern int ECGLIB_SignalStreamWrite(IntPtr SignalStream, ushort[] Buffer, int Count);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int ECGLIB_SignalStreamSeek(IntPtr SignalStream, int Offset, int Origin);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int ECGLIB_SignalStreamTell(IntPtr SignalStream);

		/// <summary>
		/// Length is uint while Tell and Seek use int. Positions above int.MaxValue (2147483647)
		/// can therefore be reported by Length but not by Tell.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint ECGLIB_SignalStreamLength(IntPtr SignalStream);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int ECGLIB_SignalStreamFlush(IntPtr SignalStream);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint ECGLIB_SignalStreamGetStartTimeLocal(IntPtr SignalStream);
		[System.Runtime.InteropServices.DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint ECGLIB_SignalStreamGetStartTimeUTC(IntPtr SignalStream);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint ECGLIB_SignalStreammSToSamples(IntPtr SignalStream, uint mS);

		/// <summary>
		/// The string has no explicit In attribute, but strings are marshalled in-only by default,
		/// so this behaves like the other LPStr parameters.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint ECGLIB_SignalStreamMITTimeToSampleNumber(IntPtr SignalStream, [MarshalAs(UnmanagedType.LPStr)] string s);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint ECGLIB_SignalStreamSamplesTomS(IntPtr SignalStream, uint SampleNumber);

		/// <summary>
		/// Time is a caller-allocated buffer whose size goes in Length. Because Length is a byte,
		/// the buffer can be described up to 255 bytes at most.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention=CallingConvention.Cdecl)]
		public static extern int ECGLIB_SignalStreamSampleToTOD(IntPtr SignalStream, uint SampleNumber, IntPtr Time, byte Length);

		/// <summary>
		/// Both directions take and return double, so no integer rounding happens at the managed
		/// boundary.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern double ECGLIB_SignalStreamADUToPhys(IntPtr sstr, double ADUs);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern double ECGLIB_SignalStreamPhysToADU(IntPtr sstr, double Phys);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int ECGLIB_SignalStreamGetResolution(IntPtr s);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint ECGLIB_SignalStreamGetSampleRateX65536(IntPtr s);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int ECGLIB_SignalStreamGetNumberOfChannels(IntPtr s);

		/// <summary>
		/// Channel is a byte here, while the profile and annotation functions take a uint channel.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint ECGLIB_SignalStreamGetMaxObservedError(IntPtr s,byte Channel);

		/// <summary>
		/// Takes a signal stream handle, not a record handle, so the signal stream must be open
		/// first.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr ECGLIB_AnnotationStreamOpen(IntPtr SignalStream, [MarshalAs(UnmanagedType.LPStr), In] string StreamName, byte Mode);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe void* ECGLIB_AnnotationStreamOpen(void* SignalStream, [MarshalAs(UnmanagedType.LPStr), In] string StreamName, byte Mode);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void ECGLIB_AnnotationStreamClose(IntPtr AnnotationStream);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe void ECGLIB_AnnotationStreamClose(void* AnnotationStream);

		/// <summary>
		/// DestBuffer is a raw pointer that the caller must pin or stackalloc. DestBufferSize is a
		/// ushort, so at most 65535 bytes can be described.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern unsafe ushort ECGLIB_AnnotationStreamReadProfileString(IntPtr AnnotationStream, 
			[MarshalAs(UnmanagedType.LPStr),In] string StringName, [MarshalAs(UnmanagedType.LPStr),In] string DefaultString, uint Channel,
			[In, Out] byte *DestBuffer, ushort DestBufferSize);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint ECGLIB_AnnotationStreamReadProfileU32(IntPtr AnnotationStream, [MarshalAs(UnmanagedType.LPStr),In] string StringName,
			uint Default,uint Channel);
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern double ECGLIB_AnnotationStreamReadProfileDouble(IntPtr AnnotationStream, [MarshalAs(UnmanagedType.LPStr),In] string StringName,
			double Default, uint Channel);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern ushort ECGLIB_AnnotationStreamWriteProfileString(IntPtr AnnotationStream, [MarshalAs(UnmanagedType.LPStr),In] string StringName, 
				[MarshalAs(UnmanagedType.LPStr),In] string String, uint Channel);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void ECGLIB_AnnotationStreamWriteProfileU32(IntPtr AnnotationStream, [MarshalAs(UnmanagedType.LPStr),In] string StringName, uint Val,uint Channel);

		/// <summary>
		/// Three write variants share the stream handle. This one passes only AuxText, WriteEx adds
		/// an explicit AuxLength, and WriteMIT takes byte-sized fields and an int time.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void ECGLIB_AnnotationStreamWrite(IntPtr AnnotationStream, uint SampleNumber, ushort Type, uint Channel, [MarshalAs(UnmanagedType.LPStr),In] string AuxText);
		/// <summary>
		/// AuxLength travels separately from AuxBytes. The native side receives the length
		/// alongside the ANSI-converted text.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void ECGLIB_AnnotationStreamWriteEx(IntPtr AnnotationStream, uint SampleNumber, ushort Type, uint Channel, ushort AuxLength, [MarshalAs(UnmanagedType.LPStr),In] string AuxBytes);
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void ECGLIB_AnnotationStreamWriteMIT(IntPtr AnnotationStream, int time, byte anntyp, byte  subtyp, byte chan, byte num, [MarshalAs(UnmanagedType.LPStr),In] string aux);

		/// <summary>
		/// Returns an annotation handle that the ECGLIB_Annotation getters below accept.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr ECGLIB_AnnotationStreamRead(IntPtr AnnotationStream);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int ECGLIB_AnnotationStreamSeek(IntPtr AnnotationStream, int Offset, int Origin);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int ECGLIB_AnnotationStreamTell(IntPtr AnnotationStream);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint ECGLIB_AnnotationStreamLength(IntPtr AnnotationStream);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void ECGLIB_AnnotationStreamFlush(IntPtr AnnotationStream);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern ushort ECGLIB_AnnotationStreamMnemonicToType(IntPtr AnnotationStream, [MarshalAs(UnmanagedType.LPStr), In] string Mnemonic);

		/// <summary>
		/// Returns a native string pointer. The caller copies it rather than freeing it, as with
		/// the other IntPtr string returns.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr ECGLIB_AnnotationStreamTypeToMnemonic(IntPtr AnnotationStream, ushort Type);

		/// <summary>
		/// Builds a standalone annotation not tied to any stream handle. It is released with
		/// ECGLIB_AnnotationClose.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr ECGLIB_AnnotationCreate(uint SampleNumber, ushort Type, uint Channels, int Subtype, int Num, ushort AuxLength, [MarshalAs(UnmanagedType.LPStr), In] string AuxBytes);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern void ECGLIB_AnnotationClose(IntPtr ptr);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr ECGLIB_AnnotationGetMnemonic(IntPtr Annotation);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr ECGLIB_AnnotationGetDescription(IntPtr Annotation);

		/// <summary>
		/// The result is declared as a raw int rather than bool, so the caller decides how to treat
		/// nonzero values. ECGLIB_AnnotationIsChannel and ECGLIB_RecordIsPotentiallyRepairable use
		/// the same pattern.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int ECGLIB_AnnotationIsQRS(IntPtr Annotation);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern uint ECGLIB_AnnotationGetSample(IntPtr Annotation);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern ushort ECGLIB_AnnotationGetType(IntPtr Annotation);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern byte ECGLIB_AnnotationGetMITType(IntPtr Annotation);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern int ECGLIB_AnnotationIsChannel(IntPtr Annotation, uint Channel);

		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern ushort ECGLIB_AnnotationGetAuxLength(IntPtr Annotation);

		/// <summary>
		/// Returns a pointer whose size comes from ECGLIB_AnnotationGetAuxLength. Copying that many
		/// bytes with Marshal.Copy reads the data by its stated length rather than stopping at a
		/// terminator.
		/// </summary>
		[DllImport("Dependences\\ECGLIB\\ECGLib.dll", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr ECGLIB_AnnotationGetAux(IntPtr Annotation);

	}
}
