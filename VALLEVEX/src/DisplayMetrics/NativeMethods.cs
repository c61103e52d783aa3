using System.Runtime.InteropServices;

namespace DisplayMetrics
{
	/// <summary>
	/// user32 display-mode declarations for ScreenMetrics: the largest mode the main display
	/// device offers gives its physical resolution.
	/// </summary>
	internal static class NativeMethods
	{
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public struct DEVMODE
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string dmDeviceName;
			public short dmSpecVersion;
			public short dmDriverVersion;
			public short dmSize;
			public short dmDriverExtra;
			public int dmFields;
			public int dmPositionX;
			public int dmPositionY;
			public int dmDisplayOrientation;
			public int dmDisplayFixedOutput;
			public short dmColor;
			public short dmDuplex;
			public short dmYResolution;
			public short dmTTOption;
			public short dmCollate;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string dmFormName;
			public short dmLogPixels;
			public int dmBitsPerPel;
			public int dmPelsWidth;
			public int dmPelsHeight;
			public int dmDisplayFlags;
			public int dmDisplayFrequency;
			public int dmICMMethod;
			public int dmICMIntent;
			public int dmMediaType;
			public int dmDitherType;
			public int dmReserved1;
			public int dmReserved2;
			public int dmPanningWidth;
			public int dmPanningHeight;
		}

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		private static extern bool EnumDisplaySettings(string lpszDeviceName, int iModeNum, ref DEVMODE lpDevMode);

		/// <summary>
		/// The mode of the main display device with the most pixels, or null when it lists none.
		/// </summary>
		public static DEVMODE? TryGetMainDeviceMaxMode()
		{
			DEVMODE? best = null;
			DEVMODE mode = new DEVMODE();
			mode.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
			for (int i = 0; EnumDisplaySettings(null, i, ref mode); i++)
			{
				if (best == null || (long)mode.dmPelsWidth * mode.dmPelsHeight > (long)best.Value.dmPelsWidth * best.Value.dmPelsHeight)
					best = mode;
			}
			return best;
		}
	}
}
