/*
 * Drives one language's part of the journal: its key panel, its pages of rune slots, and three
 * possible tab widgets. Init wires the keys and pages once, and Resume then rebuilds the key
 * order, the list of available pages and the tab state each time the journal shows a target
 * language. Page navigation keeps one page of availablePages displayed at currentPageId. It hides
 * the old page before showing the new one and updates the Journal's illustrations and arrows. Key
 * assignment and validation pass from here to the matching JournalKeyUI or JournalPage. GetBrowser
 * lazily builds the pad navigation grid over the keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JournalLanguageUI : MonoBehaviour
{
	[Serializable]
	public class JournalOnglet
	{
		public Transform onglet3D;

		public Transform ongletUI;

		public Animator ongletNew;

		public JournalOngletUI ongletBox;

		public Animator ongletAnimator;

		public UnityEngine.UI.Image ongletImg;

		public UnityEngine.UI.Image ongletMaskImg;

		private bool isValidated;

		/// <summary>
		/// Stores the validated flag that LaunchAnimation reads, and stops any tab animation.
		/// </summary>
		public void Resume(Sprite newSprite, bool newIsValidated)
		{
			ongletAnimator.enabled = false;
			ongletImg.sprite = newSprite;
			ongletMaskImg.gameObject.SetActive(false);
			isValidated = newIsValidated;
		}

		/// <summary>
		/// Only a visible, not yet validated tab animates, so the true result tells the caller an
		/// animation started.
		/// </summary>
		public bool LaunchAnimation()
		{
			if (onglet3D.gameObject.activeSelf && !isValidated)
			{
				GameController.GetInstance().PlayGlobalSound("Play_runes_valid");
				ongletAnimator.enabled = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// The new marker is first hidden, then shown only when the tab is shown and the language
		/// is new. The animation and mask are reset either way.
		/// </summary>
		public void Select(bool displayed, bool isNew)
		{
			onglet3D.gameObject.SetActive(displayed);
			ongletUI.gameObject.SetActive(displayed);
			if (ongletBox != null)
			{
				ongletBox.gameObject.SetActive(displayed);
			}
			if (ongletNew != null)
			{
				ongletNew.gameObject.SetActive(false);
				if (displayed & isNew)
				{
					ongletNew.gameObject.SetActive(true);
				}
			}
			ongletAnimator.enabled = false;
			ongletMaskImg.gameObject.SetActive(false);
		}
	}

	[Serializable]
	public class JournalPage
	{
		public JournalHalfPageUI leftPage;

		public JournalHalfPageUI rightPage;

		private JournalSlotUI[] pageSlots;

		private JournalLookRune[] pageRunes;

		private bool isDisplayed;

		private bool isLinkedPage;

		/// <summary>
		/// Slots are ordered left half then right half. Look runes come from the slots first, then
		/// from each half's extra runes. Any slot whose rune is defined as linked marks the page as
		/// a linked page.
		/// </summary>
		public void Init(Journal journal)
		{
			LanguageController languageController = GameController.GetInstance().GetLanguageController();
			List<JournalSlotUI> pageSlotList = new List<JournalSlotUI>();
			List<JournalLookRune> pageRuneList = new List<JournalLookRune>();
			if (leftPage != null)
			{
				pageSlotList.AddRange(leftPage.pageSlots);
			}
			if (rightPage != null)
			{
				pageSlotList.AddRange(rightPage.pageSlots);
			}
			pageSlots = pageSlotList.ToArray();
			foreach (JournalSlotUI journalSlotUI in pageSlots)
			{
				if (journalSlotUI.lookRunes != null)
				{
					pageRuneList.Add(journalSlotUI.lookRunes);
				}
			}
			if (leftPage != null)
			{
				pageRuneList.AddRange(leftPage.additionnalPageRunes);
			}
			if (rightPage != null)
			{
				pageRuneList.AddRange(rightPage.additionnalPageRunes);
			}
			pageRunes = pageRuneList.ToArray();
			foreach (JournalSlotUI journalSlotUI in pageSlots)
			{
				journalSlotUI.Init(journal);
			}
			foreach (JournalLookRune journalLookRune in pageRunes)
			{
				journalLookRune.Init();
			}
			isDisplayed = false;
			isLinkedPage = false;
			foreach (JournalSlotUI journalSlotUI in pageSlots)
			{
				if (languageController.GetLanguageData(journalSlotUI.language).GetRuneData(journalSlotUI.runeId).GetDefinition()
					.isLinkedRune)
				{
					isLinkedPage = true;
					break;
				}
			}
		}

		/// <summary>
		/// Slot contents are refreshed before the halves are shown or hidden. Slot boxes are
		/// requested only when the page is displayed.
		/// </summary>
		public void Display(bool newIsDisplayed)
		{
			isDisplayed = newIsDisplayed;
			ResumeSlotRune(isDisplayed);
			if (leftPage != null)
			{
				leftPage.gameObject.SetActive(isDisplayed);
			}
			if (rightPage != null)
			{
				rightPage.gameObject.SetActive(isDisplayed);
			}
			UpdateSlotBoxes();
		}

		public void ResumeSlotRune(bool display)
		{
			foreach (JournalSlotUI journalSlotUI in pageSlots)
			{
				journalSlotUI.Resume(display);
			}
			foreach (JournalLookRune journalLookRune in pageRunes)
			{
				journalLookRune.Resume();
			}
		}

		public bool IsLinkedPage()
		{
			return isLinkedPage;
		}

		public void UpdateSlotBoxes()
		{
			if (isDisplayed)
			{
				GameController.GetInstance().GetJournal().ShowSlotBoxes(pageSlots);
			}
		}

		/// <summary>
		/// Three outcomes: if every slot can be validated, the Journal validates the page. If every
		/// slot is filled but not all are right, each slot plays its wrong animation and the
		/// incorrect sound plays once per slot. If any slot is still empty, nothing happens.
		/// </summary>
		public void TryValidPage()
		{
			bool allValid = true;
			foreach (JournalSlotUI journalSlotUI in pageSlots)
			{
				if (!journalSlotUI.CanValid())
				{
					allValid = false;
					break;
				}
			}
			if (allValid)
			{
				GameController.GetInstance().GetJournal().ValidPage(pageSlots);
				return;
			}
			bool allFilled = true;
			foreach (JournalSlotUI journalSlotUI in pageSlots)
			{
				if (journalSlotUI.IsEmpty())
				{
					allFilled = false;
					break;
				}
			}
			if (!allFilled)
			{
				return;
			}
			foreach (JournalSlotUI journalSlotUI in pageSlots)
			{
				journalSlotUI.StartWrongAnimation();
				GameController.GetInstance().PlayGlobalSound("Play_runes_incorrect");
			}
		}

		public bool IsValid()
		{
			foreach (JournalSlotUI journalSlotUI in pageSlots)
			{
				if (!journalSlotUI.IsValid())
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// True when any slot carries look runes. This differs from IsLinkedPage, which reads rune
		/// definitions.
		/// </summary>
		public bool IsOnLinkPage()
		{
			foreach (JournalSlotUI journalSlotUI in pageSlots)
			{
				if (journalSlotUI.lookRunes != null)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// With testAssignedId it matches the rune placed in a slot; without it, the slot's
		/// expected runeId. The first match in slot order wins.
		/// </summary>
		public JournalSlotUI SearchSlot(int runeId, bool testAssignedId)
		{
			foreach (JournalSlotUI journalSlotUI in pageSlots)
			{
				if (testAssignedId)
				{
					RuneData runeData = journalSlotUI.GetRuneData();
					if (runeData != null && runeData.GetId() == runeId)
					{
						return journalSlotUI;
					}
				}
				else if (journalSlotUI.runeId == runeId)
				{
					return journalSlotUI;
				}
			}
			return null;
		}

		public JournalSlotUI[] GetPageSlots()
		{
			return pageSlots;
		}

		public JournalLookRune[] GetPageRunes()
		{
			return pageRunes;
		}
	}

	public LanguageType language;

	/// <summary>
	/// The left, right and active tabs: at most one is shown at a time, chosen by SelectOnglet.
	/// </summary>
	public JournalOnglet ongletLeft;

	public JournalOnglet ongletRight;

	public JournalOnglet ongletActive;

	public string languageTrigger;

	public JournalPage[] pages;

	/// <summary>
	/// Rebuilt by Resume from the language's available page ids, and indexed by currentPageId.
	/// </summary>
	public JournalPage[] availablePages;

	public Sprite ongletActiveSprite;

	public Sprite ongletValidatedSprite;

	public JournalKeyUI[] keys;

	/// <summary>
	/// Grid size used by GetBrowser: nbRaw columns and nbLine rows. addOnLine2 adds a row that only
	/// odd columns fill.
	/// </summary>
	public int nbRaw;

	public int nbLine;

	public bool firstRawUp;

	public bool addOnLine2;

	/// <summary>
	/// Index into availablePages, not into pages.
	/// </summary>
	private int currentPageId;

	private bool hasSeveralLanguages;

	/// <summary>
	/// Built lazily by GetBrowser and cleared only by Init, so it keeps the key layout of its first
	/// build.
	/// </summary>
	private UIHexaBrowser padBrowser;

	/// <summary>
	/// Set by FlagOngletToValid and consumed by the next ValidOnglet.
	/// </summary>
	private bool flagToValid;
	public void Init(Journal journal)
	{
		LanguageData languageData = GameController.GetInstance().GetLanguageController().GetLanguageData(language);
		foreach (JournalKeyUI journalKeyUI in keys)
		{
			journalKeyUI.Init(languageData);
		}
		currentPageId = 0;
		foreach (JournalPage journalPage in pages)
		{
			journalPage.Init(journal);
		}
		padBrowser = null;
		flagToValid = false;
	}

	/// <summary>
	/// Keys take the language's rune order, and all pages are hidden first. With pages available,
	/// ids at or beyond pages.Length are skipped and trailing entries stay null. For example, 3
	/// pages and ids {0, 2, 5} give [pages[0], pages[2], null]. Only the current page of the target
	/// language is displayed; the others just refresh their slots as hidden.
	/// </summary>
	public void Resume(LanguageType targetLanguage, bool newHasSeveralLanguages, bool hasAvailablePage)
	{
		LanguageData languageData = GameController.GetInstance().GetLanguageController().GetLanguageData(language);
		// Fills only as many keys as the returned order has entries; the remaining keys keep their
		// earlier runeId.
		int[] runesOrder = languageData.GetRunesOrder(keys.Length);
		for (int i = 0; i < runesOrder.Length; i++)
		{
			keys[i].runeId = runesOrder[i];
			keys[i].ChangeRuneId();
		}
		hasSeveralLanguages = newHasSeveralLanguages;
		foreach (JournalPage journalPage in pages)
		{
			journalPage.Display(newIsDisplayed: false);
		}
		if (hasAvailablePage)
		{
			HashSet<int> availablePageIds = languageData.GetAvailablePages();
			int availableId = 0;
			availablePages = new JournalPage[availablePageIds.Count];
			foreach (int item in availablePageIds)
			{
				if (availableId >= pages.Length)
				{
					break;
				}
				if (item < pages.Length)
				{
					availablePages[availableId] = pages[item];
					if (targetLanguage == language && currentPageId == availableId)
					{
						availablePages[currentPageId].Display(newIsDisplayed: true);
					}
					else
					{
						availablePages[availableId].ResumeSlotRune(display: false);
					}
					availableId++;
				}
			}
			for (int k = availableId; k < availablePageIds.Count; k++)
			{
				availablePages[k] = null;
			}
		}
		else
		{
			availablePages = new JournalPage[0];
		}
		SelectOnglet(targetLanguage);
		UpdateRunes(targetLanguage);
		if (GameController.GetInstance().GetLanguageController().GetLanguageData(language)
			.IsTranslated())
		{
			ongletLeft.Resume(ongletValidatedSprite, newIsValidated: true);
			ongletRight.Resume(ongletValidatedSprite, newIsValidated: true);
			ongletActive.Resume(ongletValidatedSprite, newIsValidated: true);
		}
		else
		{
			ongletLeft.Resume(ongletActiveSprite, newIsValidated: false);
			ongletRight.Resume(ongletActiveSprite, newIsValidated: false);
			ongletActive.Resume(ongletActiveSprite, newIsValidated: false);
		}
		// Any open browser bubble is closed so it cannot point at keys from the earlier layout.
		if (padBrowser != null)
		{
			padBrowser.QuitBulle();
		}
	}

	public void UpdateOngletImg()
	{
		if (GameController.GetInstance().GetLanguageController().GetLanguageData(language).IsTranslated())
		{
			ongletLeft.ongletImg.sprite = ongletValidatedSprite;
			ongletRight.ongletImg.sprite = ongletValidatedSprite;
			ongletActive.ongletImg.sprite = ongletValidatedSprite;
		}
		else
		{
			ongletLeft.ongletImg.sprite = ongletActiveSprite;
			ongletRight.ongletImg.sprite = ongletActiveSprite;
			ongletActive.ongletImg.sprite = ongletActiveSprite;
		}
	}

	/// <summary>
	/// Tabs are hidden when there is a single language or this one is unknown. Otherwise, the
	/// target language shows the active tab. A target that comes earlier in the LanguageType order
	/// shows the right tab, and a later target shows the left tab.
	/// </summary>
	public void SelectOnglet(LanguageType targetLanguage)
	{
		LanguageData.LanguageDataState state = GameController.GetInstance().GetLanguageController().GetLanguageData(language)
			.GetState();
		bool isNew = state == LanguageData.LanguageDataState.NEW;
		if (!hasSeveralLanguages || state == LanguageData.LanguageDataState.UNKNOW)
		{
			ongletLeft.Select(displayed: false, isNew: false);
			ongletRight.Select(displayed: false, isNew: false);
			ongletActive.Select(displayed: false, isNew: false);
		}
		else if (targetLanguage == language)
		{
			ongletLeft.Select(displayed: false, isNew);
			ongletRight.Select(displayed: false, isNew);
			ongletActive.Select(displayed: true, isNew);
		}
		else if (targetLanguage < language)
		{
			ongletLeft.Select(displayed: false, isNew);
			ongletRight.Select(displayed: true, isNew);
			ongletActive.Select(displayed: false, isNew);
		}
		else
		{
			ongletLeft.Select(displayed: true, isNew);
			ongletRight.Select(displayed: false, isNew);
			ongletActive.Select(displayed: false, isNew);
		}
	}

	/// <summary>
	/// The panel is shown only for the target language, and only once that language is no longer
	/// unknown. Other panels force their keys out of hover before they are hidden.
	/// </summary>
	public void UpdateRunes(LanguageType targetLanguage)
	{
		if (targetLanguage == language && GetState() != LanguageData.LanguageDataState.UNKNOW)
		{
			gameObject.SetActive(true);
			foreach (JournalKeyUI journalKeyUI in keys)
			{
				journalKeyUI.Resume();
			}
		}
		else
		{
			foreach (JournalKeyUI journalKeyUI in keys)
			{
				journalKeyUI.ForceExit();
			}
			gameObject.SetActive(false);
		}
	}

	public JournalKeyUI[] GetKeys()
	{
		return keys;
	}

	public void Loop()
	{
		foreach (JournalKeyUI journalKeyUI in keys)
		{
			journalKeyUI.Loop();
		}
	}

	public LanguageData.LanguageDataState GetState()
	{
		return GameController.GetInstance().GetLanguageController().GetLanguageData(language)
			.GetState();
	}

	/// <summary>
	/// Every page move closes the current page first, so its slots and slot boxes are hidden before
	/// the new page is displayed. Each move returns false and plays no sound when it can't move.
	/// </summary>
	public bool PrevPage()
	{
		if (currentPageId > 0)
		{
			GameController.GetInstance().PlayGlobalSound("Play_generic_valid");
			ClosePages();
			currentPageId--;
			UpdatePages();
			return true;
		}
		return false;
	}

	public bool NextPage()
	{
		if (currentPageId < availablePages.Length - 1)
		{
			GameController.GetInstance().PlayGlobalSound("Play_generic_valid");
			ClosePages();
			currentPageId++;
			UpdatePages();
			return true;
		}
		return false;
	}

	public bool FirstPage()
	{
		if (availablePages.Length != 0)
		{
			GameController.GetInstance().PlayGlobalSound("Play_generic_valid");
			ClosePages();
			currentPageId = 0;
			UpdatePages();
			return true;
		}
		return false;
	}

	public bool LastPage()
	{
		if (availablePages.Length != 0)
		{
			GameController.GetInstance().PlayGlobalSound("Play_generic_valid");
			ClosePages();
			currentPageId = availablePages.Length - 1;
			UpdatePages();
			return true;
		}
		return false;
	}

	/// <summary>
	/// The null check covers the trailing null entries that Resume leaves in availablePages.
	/// </summary>
	public void ClosePages()
	{
		if (availablePages.Length != 0 && availablePages[currentPageId] != null)
		{
			availablePages[currentPageId].Display(newIsDisplayed: false);
		}
		GameController.GetInstance().GetJournal().HideSlotBoxes();
	}

	/// <summary>
	/// The page id is clamped into range, for example 5 becomes 2 with three pages. With no pages,
	/// or an unknown language, both illustrations are cleared. The arrows follow the id: with three
	/// pages and id 2, prev shows and next hides; with no pages, both hide.
	/// </summary>
	public void UpdatePages()
	{
		Journal journal = GameController.GetInstance().GetJournal();
		if (availablePages.Length == 0 || GetState() == LanguageData.LanguageDataState.UNKNOW)
		{
			currentPageId = 0;
			journal.leftIllustration.sprite = null;
			journal.rightIllustration.sprite = null;
		}
		else
		{
			currentPageId = Mathf.Clamp(currentPageId, 0, availablePages.Length - 1);
			JournalPage journalPage = availablePages[currentPageId];
			if (journalPage == null || journalPage.leftPage == null)
			{
				journal.leftIllustration.sprite = null;
			}
			else
			{
				journal.leftIllustration.sprite = journalPage.leftPage.illustration;
			}
			if (journalPage == null || journalPage.rightPage == null)
			{
				journal.rightIllustration.sprite = null;
			}
			else
			{
				journal.rightIllustration.sprite = journalPage.rightPage.illustration;
			}
			if (journalPage != null)
			{
				journalPage.Display(newIsDisplayed: true);
			}
		}
		if (currentPageId == 0)
		{
			journal.prevPage.Hide();
		}
		else
		{
			journal.prevPage.Show();
		}
		if (currentPageId >= availablePages.Length - 1)
		{
			journal.nextPage.Hide();
		}
		else
		{
			journal.nextPage.Show();
		}
	}

	public void UpdateSlotBoxes()
	{
		if (availablePages.Length != 0 && GetState() != LanguageData.LanguageDataState.UNKNOW)
		{
			JournalPage journalPage = availablePages[currentPageId];
			if (journalPage != null)
			{
				journalPage.UpdateSlotBoxes();
			}
		}
	}

	/// <summary>
	/// -1 picks the first available page that is not valid yet, or stays at 0 if all are valid. Any
	/// other value is a page id, and it is turned into its position in the available-page order. An
	/// id that is not found leaves currentPageId unchanged.
	/// </summary>
	public void SelectPage(int newPageId)
	{
		if (newPageId == -1)
		{
			int pageIndex = 0;
			currentPageId = 0;
			foreach (int item in GameController.GetInstance().GetLanguageController().GetLanguageData(language)
				.GetAvailablePages())
			{
				if (!pages[Mathf.Clamp(item, 0, pages.Length - 1)].IsValid())
				{
					currentPageId = Mathf.Clamp(pageIndex, 0, pages.Length);
					break;
				}
				pageIndex++;
			}
			return;
		}
		int newPageIndex = 0;
		foreach (int item in GameController.GetInstance().GetLanguageController().GetLanguageData(language)
			.GetAvailablePages())
		{
			if (item == newPageId)
			{
				currentPageId = Mathf.Clamp(newPageIndex, 0, pages.Length);
				break;
			}
			newPageIndex++;
		}
	}

	public JournalPage GetPage(int pageId)
	{
		return pages[pageId];
	}

	public void AssignKey(int runeId, JournalSlotUI targetSlot, bool tryToValidate)
	{
		JournalKeyUI journalKeyUI = SearchKey(runeId);
		if (journalKeyUI != null)
		{
			journalKeyUI.AssignKey(targetSlot, tryToValidate);
		}
	}

	public void UnassignKey(int runeId)
	{
		JournalKeyUI journalKeyUI = SearchKey(runeId);
		if (journalKeyUI != null)
		{
			journalKeyUI.UnassignKey();
		}
	}

	public void ValidKey(int runeId)
	{
		JournalKeyUI journalKeyUI = SearchKey(runeId);
		if (journalKeyUI != null)
		{
			journalKeyUI.ValidKey();
		}
	}

	/// <summary>
	/// Returns the first key with this runeId, or null. AssignKey, UnassignKey and ValidKey then do
	/// nothing.
	/// </summary>
	public JournalKeyUI SearchKey(int runeId)
	{
		foreach (JournalKeyUI journalKeyUI in keys)
		{
			if (journalKeyUI.runeId == runeId)
			{
				return journalKeyUI;
			}
		}
		return null;
	}

	public void TryValidPage()
	{
		if (availablePages.Length != 0 && GetState() != LanguageData.LanguageDataState.UNKNOW)
		{
			availablePages[currentPageId].TryValidPage();
		}
	}

	/// <summary>
	/// Searches every page, not only the available ones, in pages order.
	/// </summary>
	public JournalSlotUI SearchSlot(int runeId, bool testAssignedId)
	{
		JournalSlotUI journalSlotUI = null;
		foreach (JournalPage journalPage in pages)
		{
			journalSlotUI = journalPage.SearchSlot(runeId, testAssignedId);
			if (journalSlotUI != null)
			{
				break;
			}
		}
		return journalSlotUI;
	}

	public void FlagOngletToValid()
	{
		flagToValid = true;
	}

	/// <summary>
	/// Only the first tab that can animate is launched, because &amp;&amp; stops at the first true.
	/// If none can, the tab sprites switch now and the language popup shows at once. The result is
	/// true only when an animation started.
	/// </summary>
	public bool ValidOnglet()
	{
		if (flagToValid)
		{
			flagToValid = false;
			if (!ongletLeft.LaunchAnimation() && !ongletRight.LaunchAnimation() && !ongletActive.LaunchAnimation())
			{
				UpdateOngletImg();
				GameController.GetInstance().GetJournal().DisplayLanguagePopup(language);
				return false;
			}
			return true;
		}
		return false;
	}

	public bool IsOnLinkedPage()
	{
		if (currentPageId >= 0 && currentPageId < availablePages.Length && GetState() != LanguageData.LanguageDataState.UNKNOW)
		{
			JournalPage journalPage = availablePages[currentPageId];
			if (journalPage == null)
			{
				return false;
			}
			return journalPage.IsLinkedPage();
		}
		return false;
	}

	public bool HasFoundLinkedPage()
	{
		foreach (JournalPage journalPage in availablePages)
		{
			if (journalPage.IsLinkedPage())
			{
				return true;
			}
		}
		return false;
	}

	public UIHexaBrowser GetBrowser(int newId)
	{
		if (padBrowser == null)
		{
			// Rows are lines and columns are raws. Keys fill one column at a time, top to bottom.
			// With addOnLine2, even columns skip the extra row: nbLine 2 puts keys 0 and 1 in
			// column 0, then keys 2, 3 and 4 in column 1, with [2][0] left null.
			OverableUI[][] uis = new OverableUI[nbLine + (addOnLine2 ? 1 : 0)][];
			for (int i = 0; i < uis.Length; i++)
			{
				uis[i] = new OverableUI[nbRaw];
			}
			int line = 0;
			int raw = 0;
			foreach (JournalKeyUI journalKeyUI in keys)
			{
				if (addOnLine2 && raw % 2 == 0 && line == nbLine)
				{
					uis[line][raw] = null;
					raw++;
					uis[0][raw] = journalKeyUI;
					line = 1;
					continue;
				}
				uis[line][raw] = journalKeyUI;
				line++;
				if (line >= uis.Length)
				{
					line = 0;
					raw++;
				}
			}
			padBrowser = new UIHexaBrowser(GetInstanceID(), uis, newOffsetRaw: false, firstRawUp, newHavePage: true, newId);
			// With a mouse, the browser is left right after it is built, so pad navigation does
			// not start active.
			if (GameController.GetInstance().GetInputsController().GetControllerType() == InputsController.ControllerType.MOUSE)
			{
				padBrowser.QuitBrowser();
			}
		}
		return padBrowser;
	}

	public RuneData GetCurrentRune()
	{
		if (padBrowser == null)
		{
			return null;
		}
		return padBrowser.GetCurrentRune();
	}

	public JournalPage GetCurrentPage()
	{
		if (availablePages.Length != 0 && currentPageId >= 0 && currentPageId < availablePages.Length)
		{
			return availablePages[currentPageId];
		}
		return null;
	}

	public int GetCurrentPageId()
	{
		return currentPageId;
	}

	public bool IsOnValidPage()
	{
		return availablePages.Length != 0 && currentPageId >= 0 && currentPageId < availablePages.Length && availablePages[currentPageId].IsValid();
	}

	public bool IsOnLinkPage()
	{
		return availablePages.Length != 0 && currentPageId >= 0 && currentPageId < availablePages.Length && availablePages[currentPageId].IsOnLinkPage();
	}

	/// <summary>
	/// Gives 0 while no browser has been built.
	/// </summary>
	public int GetBrowserBulleId()
	{
		if (padBrowser == null)
		{
			return 0;
		}
		return padBrowser.GetBrowserBulleId();
	}

	/// <summary>
	/// Both branches build the browser if it is missing. A negative id forces that bubble, and any
	/// other id closes the bubble.
	/// </summary>
	public void SetBrowserBulleId(int newId)
	{
		if (newId < 0)
		{
			GetBrowser(newId).ForceBulle(newId);
		}
		else
		{
			GetBrowser(newId).QuitBulle();
		}
	}
}
