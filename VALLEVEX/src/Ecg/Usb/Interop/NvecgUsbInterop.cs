/*
 * Declares stdcall P/Invoke bindings to the native NVECGUSB.dll, loaded from a path relative to
 * the process under Dependences\NVECG. Every entry point except Close returns a uint that callers
 * get back unchanged, since nothing here checks it. Arrays marked [Out] must be allocated by the
 * caller, and the native side fills them in place. Values passed by ref come back changed after
 * the call. The class holds no state of its own, so any required call order comes from the native
 * library.
 */
using System.Runtime.InteropServices;

namespace Ecg.Usb.Interop
{
    class NvecgUsbInterop
    {
        /// <summary>
        /// Every declaration repeats this DLL path, so moving the library means editing each
        /// attribute.
        /// </summary>
        [DllImport("Dependences\\NVECG\\NVECGUSB.dll", CallingConvention = CallingConvention.StdCall)]
		public static extern uint Init(int p0, int p1, int p2, ref double p3, int p4);
        [DllImport("Dependences\\NVECG\\NVECGUSB.dll", CallingConvention = CallingConvention.StdCall)]
		public static extern void Close();
        [DllImport("Dependences\\NVECG\\NVECGUSB.dll", CallingConvention = CallingConvention.StdCall)]
		public static extern uint Start();
        [DllImport("Dependences\\NVECG\\NVECGUSB.dll", CallingConvention = CallingConvention.StdCall)]
		public static extern uint Stop();
        /// <summary>
        /// EntryPoint is needed because the exported name differs in casing from the C# method
        /// name. The two nint values are pointer-sized, so they are 4 bytes in a 32-bit process and
        /// 8 bytes in a 64-bit one.
        /// </summary>
        [DllImport("Dependences\\NVECG\\NVECGUSB.dll", EntryPoint = "ReadECGData", CallingConvention = CallingConvention.StdCall)]
		public static extern uint ReadEcgData(ref nint p0, ref nint p1, short p2, ref int p3, [Out] int[] p4, ref int p5, ref int p6, ref double p7, ref int p8);
        /// <summary>
        /// The two short arrays must be long enough for whatever the native call writes into them.
        /// </summary>
        [DllImport("Dependences\\NVECG\\NVECGUSB.dll", EntryPoint = "ReadECGDataTOCSharp", CallingConvention = CallingConvention.StdCall)]
		public static extern uint ReadEcgDataToCSharp([Out] short[] p0, [Out] short[] p1, short p2, ref int p3);
        [DllImport("Dependences\\NVECG\\NVECGUSB.dll", EntryPoint = "ReadECGDataTOCSharpFull", CallingConvention = CallingConvention.StdCall)]
        public static extern uint ReadEcgDataToCSharpFull([Out] short[] p0, [Out] short[] p1, short p2, ref int p3, [Out] int[] p4, ref int p5, ref int p6, ref double p7, ref int p8);
        [DllImport("Dependences\\NVECG\\NVECGUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint ReleaseInit(int p0);
        [DllImport("Dependences\\NVECG\\NVECGUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint StartHookup(int p0);
        [DllImport("Dependences\\NVECG\\NVECGUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint StopHookup(int p0);
        [DllImport("Dependences\\NVECG\\NVECGUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint ReadHookup(int p0, uint p1, [Out] uint[] p2);
        [DllImport("Dependences\\NVECG\\NVECGUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint ReadConfiguration(int p0, uint p1, [Out] uint[] p2);
        /// <summary>
        /// With no CharSet given, DllImport marshals this char[] as ANSI bytes. [In] means the
        /// array is not copied back, and p3 is a 64-bit value returned by reference.
        /// </summary>
        [DllImport("Dependences\\NVECG\\NVECGUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern uint UploadConfigFile([In] char[] p0, int p1, int p2, ref long p3);
    }
}
