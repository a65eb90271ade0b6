// Stand-in for Microsoft.International.Converters.PinYinConverter: its pinyin table can't be had here, so that data stays empty.
using System.Collections.ObjectModel;

namespace Microsoft.International.Converters.PinYinConverter
{
	public class ChineseChar
	{
		public ReadOnlyCollection<string> Pinyins { get; } = new ReadOnlyCollection<string>(new string[0]);

		public ChineseChar(char ch)
		{
		}

		/// <summary>True for the CJK unified ideographs (U+4E00 to U+9FFF).</summary>
		public static bool IsValidChar(char ch)
		{
			return ch >= '\u4E00' && ch <= '\u9FFF';
		}

		public static char[] GetChars(string pinyin)
		{
			return new char[0];
		}
	}
}
