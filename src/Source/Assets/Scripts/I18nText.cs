/*
 * Fills a UI Text from an I18nEntry chosen for the platform and translated for the language. It
 * replaces $1 to $n placeholders and can force uppercase. It also swaps the font, line spacing and
 * size for the language. Init must run first, because it caches the Text and its original size and
 * spacing, which Translate restores for non-Asian languages.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class I18nText : MonoBehaviour
{
	public I18nEntry i18n;

	public bool hasConsoleAltI18n;

	public I18nPlateformType altVersionForPC;

	public I18nEntry[] consoleAlt18n;

	public bool forceUpper;

	public int asiaticSize;

	public FontDefinition fontDefinition;

	public string[] paramStrings;

	private float initialLineSpacing;

	private Text text;

	private int initialSize;

	public void Init(I18nType type, I18nPlateformType i18nPlateformType)
	{
		this.text = base.GetComponent<Text>();
		this.initialSize = this.text.fontSize;
		this.initialLineSpacing = this.text.lineSpacing;
		this.Translate(type, i18nPlateformType);
	}

	public void Translate(I18nType type, I18nPlateformType i18nPlateformType)
	{
		string text = this.GetI18NEntry(i18nPlateformType).GetTranslation(type);
		if (this.paramStrings != null)
		{
			for (int i = 0; i < this.paramStrings.Length; i++)
			{
				// Placeholders are numbered from 1. With paramStrings {"3","7"}, "$1 of $2"
				// becomes "3 of 7".
				text = text.Replace("$" + (i + 1).ToString(), this.paramStrings[i]);
			}
		}
		if (this.forceUpper)
		{
			this.text.text = text.ToUpper();
		}
		else
		{
			this.text.text = text;
		}
		this.text.lineSpacing = I18nText.GetSpacing(type, this.initialLineSpacing);
		this.text.font = this.fontDefinition.GetFont(type);
		switch (type)
		{
		case I18nType.JAPANESE:
		case I18nType.CHINESE_SIMPLIFIED:
		case I18nType.CHINESE_TRADITIONAL:
		case I18nType.KOREAN:
			// Japanese, Chinese and Korean use asiaticSize. Russian keeps the original size but
			// still gets its own font and spacing.
			this.text.fontSize = this.asiaticSize;
			break;
		default:
			this.text.fontSize = this.initialSize;
			break;
		}
	}

	public static float GetSpacing(I18nType i18n, float initialSpacing)
	{
		switch (i18n)
		{
		case I18nType.JAPANESE:
			return 1f;
		case I18nType.CHINESE_SIMPLIFIED:
		case I18nType.CHINESE_TRADITIONAL:
		case I18nType.KOREAN:
		case I18nType.RUSSIAN:
			return 1.2f;
		default:
			return initialSpacing;
		}
	}

	/// <summary>
	/// Tighter counterpart of GetSpacing for the same languages, and other languages keep the given
	/// spacing.
	/// </summary>
	public static float GetLowSpacing(I18nType i18n, float initialSpacing)
	{
		switch (i18n)
		{
		case I18nType.JAPANESE:
			return 0.7f;
		case I18nType.CHINESE_SIMPLIFIED:
		case I18nType.CHINESE_TRADITIONAL:
		case I18nType.KOREAN:
		case I18nType.RUSSIAN:
			return 0.9f;
		default:
			return initialSpacing;
		}
	}

	public void SetParams(I18nType type, string value, I18nPlateformType i18nPlateformType)
	{
		// Uppercases before substituting, so the value keeps its own case. Only $1 is replaced,
		// and the font, size and spacing are left unchanged.
		if (this.forceUpper)
		{
			this.text.text = this.GetI18NEntry(i18nPlateformType).GetTranslation(type).ToUpper().Replace("$1", value);
		}
		else
		{
			this.text.text = this.GetI18NEntry(i18nPlateformType).GetTranslation(type).Replace("$1", value);
		}
	}

	public I18nEntry GetI18NEntry(I18nPlateformType i18nPlateformType)
	{
		// Console alternatives apply only when enabled and at least two entries exist. PC is
		// redirected through altVersionForPC, index 0 serves Switch and index 1 serves PS, and any
		// other platform falls back to i18n.
		if (this.hasConsoleAltI18n && this.consoleAlt18n.Length >= 2)
		{
			switch ((i18nPlateformType != I18nPlateformType.PC) ? i18nPlateformType : this.altVersionForPC)
			{
			case I18nPlateformType.SWITCH:
				return this.consoleAlt18n[0];
			case I18nPlateformType.PS:
				return this.consoleAlt18n[1];
			}
		}
		return this.i18n;
	}

	public Text GetText()
	{
		return this.text;
	}
}
