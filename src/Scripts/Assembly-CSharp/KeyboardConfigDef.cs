/*
 * Keyboard layout asset holding keys with plain, shift and alt values, plus a pinyin lookup tree
 * for Chinese input. ComputePinyin builds the tree from a map of pinyin strings to characters.
 * Each string is stored letter by letter as nested PinyinDef nodes, and a trailing digit picks one
 * of a node's ten PinyinEndDef slots. ComputePinyinTab then regroups each node's characters across
 * those slots. GetChineseChars returns every slot at the node reached by a letter prefix, and
 * GetChineseChar follows letters and a final digit to a single slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KeyboardConfigDef : ScriptableObject
{
	/// <summary>
	/// Key codes must be unique, because Dictionary.Add throws on a repeated code.
	/// </summary>
	public Dictionary<byte, KeyboardConfigDef.KeyDef> GetKeyboardConfig()
	{
		Dictionary<byte, KeyboardConfigDef.KeyDef> dictionary = new Dictionary<byte, KeyboardConfigDef.KeyDef>();
		foreach (KeyboardConfigDef.KeyDef keyDef in this.keys)
		{
			dictionary.Add(keyDef.code, keyDef);
		}
		return dictionary;
	}

	public void ComputePinyin(Dictionary<string, char[]> map)
	{
		// The tree is rebuilt from scratch, and entries with a null or empty key or character
		// array are skipped. Each root is regrouped once, after all entries are in.
		this.pinyins = null;
		foreach (KeyValuePair<string, char[]> keyValuePair in map)
		{
			string key = keyValuePair.Key;
			if (key != null && key.Length > 0)
			{
				char[] value = keyValuePair.Value;
				if (value != null && value.Length != 0)
				{
					this.AddPinyin(key, value);
				}
			}
		}
		if (this.pinyins != null)
		{
			foreach (KeyboardConfigDef.PinyinDef pinyinDef in this.pinyins)
			{
				pinyinDef.ComputePinyinTab();
			}
		}
	}

	/// <summary>
	/// A root is found by its first letter, or created and appended by copying the array through a
	/// list. The rest of the string goes to the root's AddPinyin; for "ni3", root 'n' receives
	/// "i3".
	/// </summary>
	private void AddPinyin(string pinyin, char[] newChineseChars)
	{
		KeyboardConfigDef.PinyinDef pinyinDef = null;
		char c = pinyin.ToCharArray()[0];
		if (this.pinyins != null)
		{
			foreach (KeyboardConfigDef.PinyinDef pinyinDef2 in this.pinyins)
			{
				if (pinyinDef2.pinyinChar == c)
				{
					pinyinDef = pinyinDef2;
					break;
				}
			}
		}
		if (pinyinDef == null)
		{
			List<KeyboardConfigDef.PinyinDef> list;
			if (this.pinyins == null)
			{
				list = new List<KeyboardConfigDef.PinyinDef>();
			}
			else
			{
				list = new List<KeyboardConfigDef.PinyinDef>(this.pinyins);
			}
			pinyinDef = new KeyboardConfigDef.PinyinDef(c);
			list.Add(pinyinDef);
			this.pinyins = list.ToArray();
		}
		pinyinDef.AddPinyin(pinyin.Substring(1, pinyin.Length - 1), newChineseChars);
	}

	/// <summary>
	/// Walks one tree level per character. An unmatched character, an empty string or a missing
	/// tree gives null. Otherwise it returns the node's slot array as stored, which may hold nulls.
	/// </summary>
	public KeyboardConfigDef.PinyinEndDef[] GetChineseChars(string pinyin)
	{
		KeyboardConfigDef.PinyinDef pinyinDef = null;
		KeyboardConfigDef.PinyinDef[] array = this.pinyins;
		if (this.pinyins != null)
		{
			string text = pinyin;
			int i = 0;
			while (i < text.Length)
			{
				char c = text[i];
				bool found = false;
				foreach (KeyboardConfigDef.PinyinDef pinyinDef2 in array)
				{
					if (pinyinDef2.pinyinChar == c)
					{
						pinyinDef = pinyinDef2;
						array = pinyinDef2.subPinyins;
						found = true;
						break;
					}
				}
				if (found)
				{
					i++;
				}
				else
				{
					pinyinDef = null;
					break;
				}
			}
		}
		if (pinyinDef != null)
		{
			if (pinyinDef.pinyinEnds == null)
			{
				return new KeyboardConfigDef.PinyinEndDef[0];
			}
			return pinyinDef.pinyinEnds;
		}
		return null;
	}

	public KeyboardConfigDef.PinyinEndDef GetChineseChar(string pinyin)
	{
		int endIndex;
		// Needs a tree, at least two characters and a final digit, which becomes the slot index;
		// otherwise the result is null. For "ni3" the path is root 'n', then middle "i", then slot
		// 3.
		if (this.pinyins != null && pinyin.Length > 1 && int.TryParse(pinyin.Substring(pinyin.Length - 1, 1), out endIndex))
		{
			KeyboardConfigDef.PinyinDef pinyinDef = null;
			char c = pinyin.ToCharArray()[0];
			bool found = false;
			foreach (KeyboardConfigDef.PinyinDef pinyinDef2 in this.pinyins)
			{
				if (pinyinDef2.pinyinChar == c)
				{
					pinyinDef = pinyinDef2;
					found = true;
					break;
				}
			}
			if (found)
			{
				if (pinyin.Length >= 2)
				{
					return pinyinDef.GetPinyin(pinyin.Substring(1, pinyin.Length - 2), endIndex);
				}
				return pinyinDef.GetPinyin("", endIndex);
			}
		}
		return null;
	}

	public string configName;

	public string layoutName;

	public KeyboardType keyboardType;

	public KeyboardConfigDef.KeyDef[] keys;

	public bool skipCombinaisons;

	public bool onShiftByDefault;

	public KeyboardConfigDef[] altKeyboardDef;

	public KeyboardConfigDef.PinyinDef[] pinyins;

	[Serializable]
	public class KeyDef
	{
		/// <summary>
		/// 1 selects the shift value, 2 the alt value, and any other type the plain value; SetValue
		/// uses the same mapping.
		/// </summary>
		public string GetValue(int type)
		{
			switch (type)
			{
			default:
				return this.value;
			case 1:
				return this.valueShift;
			case 2:
				return this.valueAlt;
			}
		}

		public void SetValue(int type, string newValue)
		{
			switch (type)
			{
			default:
				this.value = newValue;
				return;
			case 1:
				this.valueShift = newValue;
				return;
			case 2:
				this.valueAlt = newValue;
				return;
			}
		}

		public byte code;

		public string value;

		public string valueShift;

		public string valueAlt;

		public bool[] canCombine;

		public KeyboardConfigDef.KeyDef.KeyCombinedDef[] combinedValues;

		[Serializable]
		public class KeyCombinedDef
		{
			public KeyCombinedDef(string newRaw, string newCombined)
			{
				this.raw = newRaw;
				this.combined = newCombined;
			}

			public string raw;

			public string combined;
		}
	}

	[Serializable]
	public class PinyinDef
	{
		/// <summary>
		/// Each node starts with no children and ten empty slots, indexed by digits 0 to 9.
		/// </summary>
		public PinyinDef(char newPinyinChar)
		{
			this.pinyinChar = newPinyinChar;
			this.subPinyins = new KeyboardConfigDef.PinyinDef[0];
			this.pinyinEnds = new KeyboardConfigDef.PinyinEndDef[10];
		}

		public void AddPinyin(string pinyin, char[] newChineseChars)
		{
			// The remaining string decides where the characters go. Nothing left stores them in
			// slot 0, and a single digit stores them in that slot. Anything else descends to a
			// child chosen by its first letter, which is created if missing.
			if (pinyin.Length == 0)
			{
				this.SetPinyin(0, newChineseChars);
				return;
			}
			int endIndex;
			if (pinyin.Length == 1 && int.TryParse(pinyin, out endIndex) && endIndex >= 0 && endIndex < this.pinyinEnds.Length)
			{
				this.SetPinyin(endIndex, newChineseChars);
				return;
			}
			KeyboardConfigDef.PinyinDef pinyinDef = null;
			char c = pinyin.ToCharArray()[0];
			if (this.subPinyins != null)
			{
				foreach (KeyboardConfigDef.PinyinDef pinyinDef2 in this.subPinyins)
				{
					if (pinyinDef2.pinyinChar == c)
					{
						pinyinDef = pinyinDef2;
						break;
					}
				}
			}
			if (pinyinDef == null)
			{
				List<KeyboardConfigDef.PinyinDef> list;
				if (this.subPinyins == null)
				{
					list = new List<KeyboardConfigDef.PinyinDef>();
				}
				else
				{
					list = new List<KeyboardConfigDef.PinyinDef>(this.subPinyins);
				}
				pinyinDef = new KeyboardConfigDef.PinyinDef(c);
				list.Add(pinyinDef);
				this.subPinyins = list.ToArray();
			}
			// A single leftover letter puts the characters in that child's slot 0.
			if (pinyin.Length == 1)
			{
				pinyinDef.AddPinyin("", newChineseChars);
				return;
			}
			pinyinDef.AddPinyin(pinyin.Substring(1, pinyin.Length - 1), newChineseChars);
		}

		/// <summary>
		/// A second entry for the same slot is appended to the existing characters;
		/// ComputePinyinTab removes duplicates later.
		/// </summary>
		private void SetPinyin(int endIndex, char[] newChineseChars)
		{
			if (this.pinyinEnds[endIndex] == null)
			{
				this.pinyinEnds[endIndex] = new KeyboardConfigDef.PinyinEndDef(newChineseChars);
				return;
			}
			this.pinyinEnds[endIndex].AddChars(newChineseChars);
		}

		/// <summary>
		/// Collects the distinct characters of all slots in slot order and deals them round-robin
		/// into ten buckets. Bucket i goes to slot i+1 and the last bucket to slot 0, with empty
		/// buckets giving null. With 12 characters c0 to c11, slot 1 gets c0 and c10, slot 2 gets
		/// c1 and c11, and the others get one each. Children are then processed the same way.
		/// </summary>
		public void ComputePinyinTab()
		{
			List<char> allChars = new List<char>();
			List<char>[] buckets = new List<char>[]
			{
				new List<char>(),
				new List<char>(),
				new List<char>(),
				new List<char>(),
				new List<char>(),
				new List<char>(),
				new List<char>(),
				new List<char>(),
				new List<char>(),
				new List<char>()
			};
			int charIndex = 0;
			foreach (KeyboardConfigDef.PinyinEndDef pinyinEndDef in this.pinyinEnds)
			{
				if (pinyinEndDef != null)
				{
					foreach (char item in pinyinEndDef.chineseChars)
					{
						if (!allChars.Contains(item))
						{
							allChars.Add(item);
						}
					}
				}
			}
			foreach (char item2 in allChars)
			{
				buckets[charIndex % buckets.Length].Add(item2);
				charIndex++;
			}
			for (int i = 0; i < buckets.Length; i++)
			{
				int endIndex;
				if (i == buckets.Length - 1)
				{
					endIndex = 0;
				}
				else
				{
					endIndex = i + 1;
				}
				if (buckets[i].Count == 0)
				{
					this.pinyinEnds[endIndex] = null;
				}
				else
				{
					this.pinyinEnds[endIndex] = new KeyboardConfigDef.PinyinEndDef(buckets[i].ToArray());
				}
			}
			foreach (KeyboardConfigDef.PinyinDef pinyinDef in this.subPinyins)
			{
				pinyinDef.ComputePinyinTab();
			}
		}

		/// <summary>
		/// Follows the remaining letters through the children and returns null for an unknown
		/// letter. With no letters left, it returns the requested slot, or null if the index is
		/// past the array.
		/// </summary>
		public KeyboardConfigDef.PinyinEndDef GetPinyin(string pinyin, int endIndex)
		{
			if (pinyin.Length == 0)
			{
				if (this.pinyinEnds != null && this.pinyinEnds.Length > endIndex)
				{
					return this.pinyinEnds[endIndex];
				}
				return null;
			}
			else if (pinyin.Length > 0)
			{
				KeyboardConfigDef.PinyinDef pinyinDef = null;
				char c = pinyin.ToCharArray()[0];
				if (this.subPinyins != null)
				{
					foreach (KeyboardConfigDef.PinyinDef pinyinDef2 in this.subPinyins)
					{
						if (pinyinDef2.pinyinChar == c)
						{
							pinyinDef = pinyinDef2;
							break;
						}
					}
				}
				if (pinyinDef == null)
				{
					return null;
				}
				if (pinyin.Length == 1)
				{
					return pinyinDef.GetPinyin("", endIndex);
				}
				return pinyinDef.GetPinyin(pinyin.Substring(1, pinyin.Length - 1), endIndex);
			}
			else
			{
				return null;
			}
		}

		public char pinyinChar;

		public KeyboardConfigDef.PinyinDef[] subPinyins;

		public KeyboardConfigDef.PinyinEndDef[] pinyinEnds;
	}

	[Serializable]
	public class PinyinEndDef
	{
		public PinyinEndDef(char[] newChineseChars)
		{
			this.chineseChars = newChineseChars;
		}

		/// <summary>
		/// Appends without removing duplicates, and treats a null current array as empty.
		/// </summary>
		public void AddChars(char[] newChineseChars)
		{
			List<char> list = new List<char>();
			if (this.chineseChars != null)
			{
				list.AddRange(this.chineseChars);
			}
			list.AddRange(newChineseChars);
			this.chineseChars = list.ToArray();
		}

		public char[] chineseChars;
	}
}
