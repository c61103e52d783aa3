/*
 * Holds a beat with up to three preceding RR intervals and scores its prematurity as the
 * percentage by which the beat's rr falls below their mean, clamped to the
 * ConstantPrematurityRanges bounds. If any interval is missing, the score is Maximum_Range.
 */
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
using System;

namespace VALLEVEX.Controls.SVEEditor
{
	public sealed class Prematurity_SVE_RR
	{
		public double? RR3 { get; private set; }
		public double? RR2 { get; private set; }
		public double? RR1 { get; private set; }
		public Beat SVEBeat { get; private set; }

		public Prematurity_SVE_RR(Beat sveBeat, double? rr1 = null, double? rr2 = null, double? rr3 = null)
		{
			RR3 = rr3;
			RR2 = rr2;
			RR1 = rr1;
			SVEBeat = sveBeat;
		}

		#region Public Functions
		public int CalculatePrematurity()
		{
			if (RR1 == null || RR2 == null || RR3 == null)
				return ConstantPrematurityRanges.Maximum_Range;

			double MeanOfPrevious3Beats = ((double)RR1 + (double)RR2 + (double)RR3) / 3;

			// This uses Floor rather than rounding; for example, RR values of 900, 800 and 700
			// (mean 800) with an rr of 650 give 18.75, which becomes 18.
			var prematurityValue = (int)Math.Floor(100 * (1 - ((double)SVEBeat.rr / MeanOfPrevious3Beats)));

			if (prematurityValue < ConstantPrematurityRanges.Minimum_Range)
				prematurityValue = ConstantPrematurityRanges.Minimum_Range;

			if (prematurityValue > ConstantPrematurityRanges.Maximum_Range)
				prematurityValue = ConstantPrematurityRanges.Maximum_Range;

			return prematurityValue;
		}
		#endregion
	}
}
