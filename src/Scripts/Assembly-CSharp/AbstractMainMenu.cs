/*
 * Base class for the main menu screens. Subclasses supply setup, the per-frame update, showing,
 * click handling, translation and a pad navigation browser. Hiding and the browser id are shared
 * here.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractMainMenu : MonoBehaviour, AbstractPadUI
{
	public abstract void Init();

	public abstract void Loop();

	public abstract void Show(AbstractMainMenu previousMenu);

	public void Hide()
	{
		this.ForceExit();
		base.gameObject.SetActive(false);
	}

	public abstract void ForceExit();

	public abstract void OnClic(int buttonId);

	public abstract bool IsOpen();

	public abstract AbstractUIBrowser GetBrowser();

	public int GetBrowserId()
	{
		return base.GetInstanceID();
	}

	public IEnumerable<BulleTradUI> GetBulles()
	{
		return null;
	}

	public abstract void Translate(I18nType i18n, I18nPlateformType i18nPlateformType);

	public abstract void GoToPreviousMenu();
}
