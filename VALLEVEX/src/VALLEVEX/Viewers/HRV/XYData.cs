/*
 * Holds one mutable X/Y pair of doubles, which can be set at construction through the two-argument
 * constructor or changed later through the ValueX and ValueY properties.
 */
using System.Runtime.CompilerServices;

namespace VALLEVEX.Viewers.HRV
{
	public partial class XYData
	{
		private double valueY;
		private double valueX;

		public double ValueY
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return valueY; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { valueY = value; }
		}
		public double ValueX
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return valueX; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { valueX = value; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public XYData()
		{
			Initialize();
			knc(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public XYData(double initialValueX, double initialValueY)
		{
			Initialize();
			knc(this);
			// The constructor takes X first and Y second but assigns Y first; the order has no
			// effect because each property writes only its own field, and both run after
			// Initialize and knc.
			ValueY = initialValueY;
			ValueX = initialValueX;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Initialize()
		{
			Platform.StubHolder.DoNothing();
		}
	}
}
