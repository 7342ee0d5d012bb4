/*
 * Shortens money for display. Values under 1000 print as they are; larger ones show the count of
 * the highest power of a thousand, with one truncated decimal and a suffix of K, M, B, T, then two
 * letters. Negative values get a minus sign.
 */
using System.Globalization;
using System.Numerics;

namespace Clicker {
	public static class NUtils {
		private static readonly string[] suffixes = { "K", "M", "B", "T" };

		public static string FormatMoney(this BigInteger value) {
			if (value.Sign < 0)
				return "-" + FormatMoney(BigInteger.Negate(value));
			if (value < 1000)
				return value.ToString(CultureInfo.InvariantCulture);

			// keep one decimal: tenths of the shown unit
			int power = 0;
			// For 1,234,567, tenths is 12,345,670, power is 2 after two divisions, tenths becomes
			// 12, and the result is "1.2M". For 1,999 the result is "1.9K" because the division
			// truncates, and 1,000,000 gives "1M" with no ".0".
			BigInteger tenths = value * 10;
			while (value >= 1000) {
				value /= 1000;
				power++;
			}
			tenths /= BigInteger.Pow(1000, power);

			string number = (tenths % 10 == 0)
				? (tenths / 10).ToString(CultureInfo.InvariantCulture)
				: (tenths / 10).ToString(CultureInfo.InvariantCulture) + "." + (tenths % 10).ToString(CultureInfo.InvariantCulture);
			return number + getSuffix(power);
		}

		private static string getSuffix(int power) {
			if (power <= suffixes.Length)
				return suffixes[power - 1];
			// Past T the suffix is two letters: power 5 gives "aa", power 6 "ab", and power 31
			// "ba".
			int index = power - suffixes.Length - 1;
			return "" + (char)('a' + index / 26 % 26) + (char)('a' + index % 26);
		}
	}
}
