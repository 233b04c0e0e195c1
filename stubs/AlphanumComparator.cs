// Stand-in for AlphanumComparator: compares strings in natural order, so runs of digits compare by
// their number ("Level2" before "Level10").
using System.Collections.Generic;

namespace AlphanumComparator {
	public class AlphanumComparator : IComparer<string> {
		public int Compare(string a, string b) {
			if (a == null || b == null) return string.CompareOrdinal(a, b);
			int i = 0, j = 0;
			while (i < a.Length && j < b.Length) {
				string chunkA = NextChunk(a, ref i);
				string chunkB = NextChunk(b, ref j);
				int result;
				if (char.IsDigit(chunkA[0]) && char.IsDigit(chunkB[0])) {
					result = CompareNumbers(chunkA, chunkB);
				} else {
					result = string.CompareOrdinal(chunkA, chunkB);
				}
				if (result != 0) return result;
			}
			return (a.Length - i).CompareTo(b.Length - j);
		}

		// The run of digits or of non-digits starting at index, moving index past it.
		static string NextChunk(string s, ref int index) {
			int start = index;
			bool digits = char.IsDigit(s[index]);
			while (index < s.Length && char.IsDigit(s[index]) == digits) index++;
			return s.Substring(start, index - start);
		}

		// Compares two digit runs by value, without overflow: leading zeros dropped, then by length.
		static int CompareNumbers(string a, string b) {
			a = a.TrimStart('0');
			b = b.TrimStart('0');
			if (a.Length != b.Length) return a.Length.CompareTo(b.Length);
			return string.CompareOrdinal(a, b);
		}
	}
}
