/*
 * Maps each language to a font. Simplified and traditional Chinese, Japanese, Korean and Russian
 * have their own fonts, and every other language falls back to latinFont.
 */
using UnityEngine;

public class FontDefinition : ScriptableObject
{
	public Font latinFont;

	public Font chineseSimplifiedFont;

	public Font chineseTraditionalFont;

	public Font japaneseFont;

	public Font koreanFont;

	public Font russianFont;

	public Font GetFont(I18nType i18n)
	{
		switch (i18n)
		{
		case I18nType.CHINESE_SIMPLIFIED:
			return this.chineseSimplifiedFont;
		case I18nType.CHINESE_TRADITIONAL:
			return this.chineseTraditionalFont;
		case I18nType.JAPANESE:
			return this.japaneseFont;
		case I18nType.KOREAN:
			return this.koreanFont;
		case I18nType.RUSSIAN:
			return this.russianFont;
		default:
			return this.latinFont;
		}
	}
}
