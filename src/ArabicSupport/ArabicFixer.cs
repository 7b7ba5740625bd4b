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
			if (rtl == true) {
				return ArabicFixer.Fix (str);
			} else {
				string[] array = str.Split (new char[] {
				' '
			});
				string text = string.Empty;
				string text2 = string.Empty;
				string[] array2 = array;
				for (int i = 0; i < array2.Length; i++) {
					string str2 = array2 [i];
					// A word whose middle character is a letter with case is kept as is; runs of
					// other words, and the empty words that extra spaces leave, are fixed in a block.
					if (str2.Length > 0 && char.IsLower (str2.ToLower () [(int)(str2.Length / 2)])) {
						text = string.Concat (new object[] {
						text,
						ArabicFixer.Fix (text2),
						str2,
						" "
					});
						text2 = string.Empty;
					} else {
						text2 = text2 + str2 + " ";
					}
				}
				if (text2 != string.Empty) {
					text += ArabicFixer.Fix (text2);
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
				string[] array = str.Split (new string[] {
				Environment.NewLine
			}, StringSplitOptions.None);
				if (array.Length == 0) {
					return ArabicFixerTool.FixLine (str);
				}
				if (array.Length == 1) {
					return ArabicFixerTool.FixLine (str);
				}
				string text = ArabicFixerTool.FixLine (array [0]);
				if (array.Length > 1) {
					for (int i = 1; i < array.Length; i++) {
						text = text + Environment.NewLine + ArabicFixerTool.FixLine (array [i]);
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
