/*
 * Checks a WPF input value as a string whose length must fall between MinLength and MaxLength,
 * both inclusive. A null value and an out-of-range length both fail with the same string-table
 * message.
 */
using System.Globalization;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace VALLEVEX.Setup.SetupItems
{
	public partial class StringLengthRule : ValidationRule
	{
		public uint MaxLength
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set;
		}

		public uint MinLength
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			// Null is rejected here, before the length is read.
			if (value == null)
			{
				return new ValidationResult(false, Resources2.StringTable.ubw(77750));
			}
			string strValue = value as string;
			// Widening to long lets the int length compare against the uint bounds without sign
			// conversion. With MinLength 3 and MaxLength 10, "ab" (2) fails, while "abc" (3) and a
			// 10-character string pass.
			if (strValue.Length < (long)MinLength || strValue.Length > (long)MaxLength)
			{
				return new ValidationResult(false, Resources2.StringTable.ubw(77750));
			}
			return new ValidationResult(true, null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public StringLengthRule()
		{
			iuk(this);
		}
	}
}
