/*
 * Holds one text key with one translation per language. GetTranslation and SetTranslation use the
 * same language-to-field mapping. In both, the default branch uses englishTranslation, so any
 * language without its own case reads and writes the English text.
 */
using System;
using UnityEngine;

[Serializable]
public class I18nEntry
{
	public string key;

	public string frenchTranslation;

	public string englishTranslation;

	public string spanishEuropeanTranslation;

	public string spanishLatinAmericanTranslation;

	public string portugueseTranslation;

	public string germanTranslation;

	public string italianTranslation;

	public string chineseSimplifiedTranslation;

	public string chineseTraditionalTranslation;

	public string japaneseTranslation;

	public string koreanTranslation;

	public string russianTranslation;

	public string czeshTranslation;

	public string polishTranslation;

	/// <summary>
	/// Sets every field to an empty string, so no field is null after construction.
	/// </summary>
	public I18nEntry()
	{
		this.key = "";
		this.frenchTranslation = "";
		this.englishTranslation = "";
		this.spanishEuropeanTranslation = "";
		this.spanishLatinAmericanTranslation = "";
		this.portugueseTranslation = "";
		this.germanTranslation = "";
		this.italianTranslation = "";
		this.chineseSimplifiedTranslation = "";
		this.chineseTraditionalTranslation = "";
		this.japaneseTranslation = "";
		this.koreanTranslation = "";
		this.russianTranslation = "";
		this.czeshTranslation = "";
		this.polishTranslation = "";
	}

	/// <summary>
	/// Returns the stored field as it is. A missing translation comes back empty and does not fall
	/// back to English.
	/// </summary>
	public string GetTranslation(I18nType type)
	{
		switch (type)
		{
		case I18nType.FRENCH:
			return this.frenchTranslation;
		case I18nType.SPANISH_EUROPEAN:
			return this.spanishEuropeanTranslation;
		case I18nType.SPANISH_LATIN_AMERICAN:
			return this.spanishLatinAmericanTranslation;
		case I18nType.PORTUGUESE:
			return this.portugueseTranslation;
		case I18nType.GERMAN:
			return this.germanTranslation;
		case I18nType.ITALIAN:
			return this.italianTranslation;
		case I18nType.CHINESE_SIMPLIFIED:
			return this.chineseSimplifiedTranslation;
		case I18nType.CHINESE_TRADITIONAL:
			return this.chineseTraditionalTranslation;
		case I18nType.JAPANESE:
			return this.japaneseTranslation;
		case I18nType.KOREAN:
			return this.koreanTranslation;
		case I18nType.RUSSIAN:
			return this.russianTranslation;
		case I18nType.CZESH:
			return this.czeshTranslation;
		case I18nType.POLISH:
			return this.polishTranslation;
		default:
			return this.englishTranslation;
		}
	}

	/// <summary>
	/// Turns each &lt;br&gt; into a newline before storing, and returns true only if the stored
	/// text changed. For example, "A&lt;br&gt;B" is stored as "A\nB", and a second identical call
	/// returns false. A null translation throws at Replace.
	/// </summary>
	public bool SetTranslation(I18nType type, string translation)
	{
		string text = translation.Replace("<br>", "\n");
		switch (type)
		{
		case I18nType.FRENCH:
			if (!text.Equals(this.frenchTranslation))
			{
				this.frenchTranslation = text;
				return true;
			}
			break;
		case I18nType.SPANISH_EUROPEAN:
			if (!text.Equals(this.spanishEuropeanTranslation))
			{
				this.spanishEuropeanTranslation = text;
				return true;
			}
			break;
		case I18nType.SPANISH_LATIN_AMERICAN:
			if (!text.Equals(this.spanishLatinAmericanTranslation))
			{
				this.spanishLatinAmericanTranslation = text;
				return true;
			}
			break;
		case I18nType.PORTUGUESE:
			if (!text.Equals(this.portugueseTranslation))
			{
				this.portugueseTranslation = text;
				return true;
			}
			break;
		case I18nType.GERMAN:
			if (!text.Equals(this.germanTranslation))
			{
				this.germanTranslation = text;
				return true;
			}
			break;
		case I18nType.ITALIAN:
			if (!text.Equals(this.italianTranslation))
			{
				this.italianTranslation = text;
				return true;
			}
			break;
		case I18nType.CHINESE_SIMPLIFIED:
			if (!text.Equals(this.chineseSimplifiedTranslation))
			{
				this.chineseSimplifiedTranslation = text;
				return true;
			}
			break;
		case I18nType.CHINESE_TRADITIONAL:
			if (!text.Equals(this.chineseTraditionalTranslation))
			{
				this.chineseTraditionalTranslation = text;
				return true;
			}
			break;
		case I18nType.JAPANESE:
			if (!text.Equals(this.japaneseTranslation))
			{
				this.japaneseTranslation = text;
				return true;
			}
			break;
		case I18nType.KOREAN:
			if (!text.Equals(this.koreanTranslation))
			{
				this.koreanTranslation = text;
				return true;
			}
			break;
		case I18nType.RUSSIAN:
			if (!text.Equals(this.russianTranslation))
			{
				this.russianTranslation = text;
				return true;
			}
			break;
		case I18nType.CZESH:
			if (!text.Equals(this.czeshTranslation))
			{
				this.czeshTranslation = text;
				return true;
			}
			break;
		case I18nType.POLISH:
			if (!text.Equals(this.polishTranslation))
			{
				this.polishTranslation = text;
				return true;
			}
			break;
		// Covers English and any language that has no case above.
		default:
			if (!text.Equals(this.englishTranslation))
			{
				this.englishTranslation = text;
				return true;
			}
			break;
		}
		// Reached only when the new text matches the stored one.
		return false;
	}
}
