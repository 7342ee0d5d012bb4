/*
 * Keeps the text of each integer once it is formatted, plain or padded to two digits, so repeated
 * UI updates reuse one string per number; both caches only grow.
 */
using System.Collections.Generic;

namespace Clicker {
	public static class StringsCache {
		private static Dictionary<int, string> numbers = new Dictionary<int, string>();
		private static Dictionary<int, string> numbersWithZero = new Dictionary<int, string>();

		public static string GetNumber(int number) {
			string text;
			if (!numbers.TryGetValue(number, out text)) {
				text = number.ToString();
				numbers.Add(number, text);
			}
			return text;
		}

		public static string GetNumberWithZero(this int number) {
			string text;
			if (!numbersWithZero.TryGetValue(number, out text)) {
				// The "00" format pads to at least two digits: 5 gives "05", and 123 stays "123".
				text = number.ToString("00");
				numbersWithZero.Add(number, text);
			}
			return text;
		}
	}
}
