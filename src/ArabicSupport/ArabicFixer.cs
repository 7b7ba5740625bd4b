using System;

namespace ArabicSupport
{
	public class ArabicFixer
	{
		public ArabicFixer ()
		{
		}
		
		public static string Fix (string str)
		{
			// Default: no tashkeel, Hindu numbers.
			return ArabicFixer.Fix (str, false, true);
		}
		
		public static string Fix (string str, bool rtl)
		{
			if (rtl) {
				return ArabicFixer.Fix (str);
			} else {
				string[] words = str.Split (' ');
				string text = string.Empty;
				string block = string.Empty;
				foreach (string word in words) {
					// A word whose middle character is a letter with case is kept as is; runs of
					// other words, and the empty words that extra spaces leave, are fixed in a block.
					if (word.Length > 0 && char.IsLower (word.ToLower () [word.Length / 2])) {
						text = text + ArabicFixer.Fix (block) + word + " ";
						block = string.Empty;
					} else {
						block = block + word + " ";
					}
				}
				if (block != string.Empty) {
					text += ArabicFixer.Fix (block);
				}
				return text;
			}
		}
		
		public static string Fix (string str, bool showTashkeel, bool useHinduNumbers)
		{
			// These set static state on ArabicFixerTool, so they also apply to later calls that do
			// not set them.
			ArabicFixerTool.showTashkeel = showTashkeel;
			ArabicFixerTool.useHinduNumbers = useHinduNumbers;
			// Normalizes "\r\n" and "\n" to the platform newline so each line is shaped separately.
			if (str.Contains ("\n")) {
				str = str.Replace ("\r\n", "\n").Replace ("\n", Environment.NewLine);
			}
			if (str.Contains (Environment.NewLine)) {
				string[] lines = str.Split (new string[] {
				Environment.NewLine
			}, StringSplitOptions.None);
				if (lines.Length == 0) {
					return ArabicFixerTool.FixLine (str);
				}
				if (lines.Length == 1) {
					return ArabicFixerTool.FixLine (str);
				}
				string text = ArabicFixerTool.FixLine (lines [0]);
				if (lines.Length > 1) {
					for (int i = 1; i < lines.Length; i++) {
						text = text + Environment.NewLine + ArabicFixerTool.FixLine (lines [i]);
					}
				}
				return text;
			} else {
				return ArabicFixerTool.FixLine (str);
			}
		}
		
		public static string Fix (string str, bool showTashkeel, bool combineTashkeel, bool useHinduNumbers)
		{
			ArabicFixerTool.combineTashkeel = combineTashkeel;
			return ArabicFixer.Fix (str, showTashkeel, useHinduNumbers);
		}
	}
}
