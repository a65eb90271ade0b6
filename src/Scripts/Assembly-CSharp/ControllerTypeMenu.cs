/*
 * Holds a set of localized texts and passes the initial setup, then any later language change, to
 * each of them.
 */
using UnityEngine;

public class ControllerTypeMenu : MonoBehaviour
{
	public void Init(I18nType i18n, I18nPlateformType i18nPlateformType)
	{
		foreach (I18nText i18nText in this.i18nTexts)
		{
			i18nText.Init(i18n, i18nPlateformType);
		}
	}

	public void Translate(I18nType i18n, I18nPlateformType i18nPlateformType)
	{
		foreach (I18nText i18nText in this.i18nTexts)
		{
			i18nText.Translate(i18n, i18nPlateformType);
		}
	}

	public I18nText[] i18nTexts;
}
