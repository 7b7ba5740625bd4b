using System;
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
	/// <summary>
	/// Shapes one line of Arabic for a renderer that draws characters left to right and knows no
	/// Arabic: letters to their contextual presentation forms, lam-alef ligatures, marks, digits,
	/// and the line in visual order.
	/// </summary>
	internal static class ArabicFixerTool
	{
		public static bool showTashkeel = false;
		public static bool combineTashkeel = true;
		public static bool useHinduNumbers = true;

		const char Lam = '\u0644';
		const char Shadda = '\u0651';
		const char Tatweel = '\u0640';

		// How many presentation forms each letter from U+0621 to U+063A and from U+0641 to U+064A
		// has; they stand one letter after another from U+FE80, isolated, final, initial, medial.
		const string FormCounts = "12222424244444222244444444" + "4444444224";
		static readonly Dictionary<char, int> firstForm = new Dictionary<char, int> ();
		static readonly Dictionary<char, int> formCount = new Dictionary<char, int> ();

		static ArabicFixerTool ()
		{
			int form = 0xFE80;
			int i = 0;
			for (char c = '\u0621'; c <= '\u064A'; c++) {
				if (c > '\u063A' && c < '\u0641') {
					continue;
				}
				firstForm [c] = form;
				formCount [c] = FormCounts [i] - '0';
				form += formCount [c];
				i++;
			}
		}

		static bool IsMark (char c)
		{
			return (c >= '\u064B' && c <= '\u0652') || c == '\u0670';
		}

		static bool JoinsNext (char c)
		{
			return c == Tatweel || (formCount.ContainsKey (c) && formCount [c] == 4);
		}

		static bool JoinsPrevious (char c)
		{
			return c == Tatweel || (formCount.ContainsKey (c) && formCount [c] >= 2);
		}

		/// <summary>
		/// The isolated lam-alef ligature for this alef, or 0; the final form follows it.
		/// </summary>
		static int LamAlef (char alef)
		{
			switch (alef) {
			case '\u0622': return 0xFEF5;
			case '\u0623': return 0xFEF7;
			case '\u0625': return 0xFEF9;
			case '\u0627': return 0xFEFB;
			default: return 0;
			}
		}

		/// <summary>
		/// Shadda with a vowel after it becomes one of the combined marks U+FC5E to U+FC62.
		/// </summary>
		static string CombineShadda (string marks)
		{
			int s = marks.IndexOf (Shadda);
			for (int i = 0; s >= 0 && i < marks.Length; i++) {
				if (marks [i] >= '\u064C' && marks [i] <= '\u0650') {
					char combined = (char)(0xFC5E + marks [i] - '\u064C');
					return marks.Remove (Math.Max (i, s), 1).Remove (Math.Min (i, s), 1).Insert (Math.Min (i, s), combined.ToString ());
				}
			}
			return marks;
		}

		static string Shape (char c, bool joinPrevious, bool joinNext)
		{
			if (firstForm.ContainsKey (c)) {
				return ((char)(firstForm [c] + (joinPrevious ? 1 : 0) + (joinNext ? 2 : 0))).ToString ();
			}
			if (useHinduNumbers && c >= '0' && c <= '9') {
				return ((char)('\u0660' + c - '0')).ToString ();
			}
			return c.ToString ();
		}

		static bool IsArabic (char c)
		{
			return (c >= '\u0600' && c <= '\u06FF') || (c >= '\uFB50' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF');
		}

		/// <summary>
		/// 1 for a left-to-right character (a Latin letter or any digit), -1 for an Arabic letter,
		/// 0 for the rest, which take the direction of their neighbours.
		/// </summary>
		static int Direction (char c)
		{
			if (char.IsDigit (c) || (char.IsLetter (c) && !IsArabic (c))) {
				return 1;
			}
			return char.IsLetter (c) ? -1 : 0;
		}

		public static string FixLine (string line)
		{
			// Each letter with the marks that follow it.
			var letters = new List<char> ();
			var marks = new List<string> ();
			foreach (char c in line) {
				if (IsMark (c) && letters.Count > 0) {
					if (showTashkeel) {
						marks [marks.Count - 1] += c;
					}
					continue;
				}
				letters.Add (c);
				marks.Add (string.Empty);
			}

			var units = new List<string> ();
			for (int i = 0; i < letters.Count; i++) {
				char c = letters [i];
				bool joinPrevious = i > 0 && JoinsNext (letters [i - 1]) && JoinsPrevious (c);
				string mark = combineTashkeel ? CombineShadda (marks [i]) : marks [i];
				if (c == Lam && i + 1 < letters.Count && LamAlef (letters [i + 1]) != 0) {
					units.Add ((char)(LamAlef (letters [i + 1]) + (joinPrevious ? 1 : 0)) + mark + marks [i + 1]);
					i++;
					continue;
				}
				bool joinNext = i + 1 < letters.Count && JoinsNext (c) && JoinsPrevious (letters [i + 1]);
				units.Add (Shape (c, joinPrevious, joinNext) + mark);
			}

			// A neutral between two left-to-right characters runs with them; else it runs right to left.
			var ltr = new bool[units.Count];
			for (int i = 0; i < units.Count; i++) {
				int dir = Direction (units [i] [0]);
				if (dir == 0) {
					int before = i - 1, after = i + 1;
					while (before >= 0 && Direction (units [before] [0]) == 0) before--;
					while (after < units.Count && Direction (units [after] [0]) == 0) after++;
					dir = before >= 0 && after < units.Count && Direction (units [before] [0]) == 1 && Direction (units [after] [0]) == 1 ? 1 : -1;
				}
				ltr [i] = dir == 1;
			}

			// Visual order: the line reversed, with each left-to-right run turned back.
			var text = new StringBuilder ();
			for (int end = units.Count - 1; end >= 0;) {
				if (!ltr [end]) {
					text.Append (units [end--]);
					continue;
				}
				int start = end;
				while (start > 0 && ltr [start - 1]) start--;
				for (int k = start; k <= end; k++) text.Append (units [k]);
				end = start - 1;
			}
			return text.ToString ();
		}
	}
}
