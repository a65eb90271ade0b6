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

		public void Resume(Sprite newSprite, bool newIsValidated)
		{
			((Behaviour)ongletAnimator).enabled = false;
			ongletImg.sprite = newSprite;
			((Component)ongletMaskImg).gameObject.SetActive(false);
			isValidated = newIsValidated;
		}

		public bool LaunchAnimation()
		{
			if (((Component)onglet3D).gameObject.activeSelf && !isValidated)
			{
				GameController.GetInstance().PlayGlobalSound("Play_runes_valid");
				((Behaviour)ongletAnimator).enabled = true;
				return true;
			}
			return false;
		}

		public void Select(bool displayed, bool isNew)
		{
			((Component)onglet3D).gameObject.SetActive(displayed);
			((Component)ongletUI).gameObject.SetActive(displayed);
			if ((UnityEngine.Object)ongletBox != (UnityEngine.Object)null)
			{
				((Component)ongletBox).gameObject.SetActive(displayed);
			}
			if ((UnityEngine.Object)ongletNew != (UnityEngine.Object)null)
			{
				((Component)ongletNew).gameObject.SetActive(false);
				if (displayed & isNew)
				{
					((Component)ongletNew).gameObject.SetActive(true);
				}
			}
			((Behaviour)ongletAnimator).enabled = false;
			((Component)ongletMaskImg).gameObject.SetActive(false);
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

		public void Init(Journal journal)
		{
			LanguageController languageController = GameController.GetInstance().GetLanguageController();
			List<JournalSlotUI> list = new List<JournalSlotUI>();
			List<JournalLookRune> list2 = new List<JournalLookRune>();
			if ((UnityEngine.Object)leftPage != (UnityEngine.Object)null)
			{
				list.AddRange(leftPage.pageSlots);
			}
			if ((UnityEngine.Object)rightPage != (UnityEngine.Object)null)
			{
				list.AddRange(rightPage.pageSlots);
			}
			pageSlots = list.ToArray();
			JournalSlotUI[] array = pageSlots;
			foreach (JournalSlotUI journalSlotUI in array)
			{
				if ((UnityEngine.Object)journalSlotUI.lookRunes != (UnityEngine.Object)null)
				{
					list2.Add(journalSlotUI.lookRunes);
				}
			}
			if ((UnityEngine.Object)leftPage != (UnityEngine.Object)null)
			{
				list2.AddRange(leftPage.additionnalPageRunes);
			}
			if ((UnityEngine.Object)rightPage != (UnityEngine.Object)null)
			{
				list2.AddRange(rightPage.additionnalPageRunes);
			}
			pageRunes = list2.ToArray();
			array = pageSlots;
			foreach (JournalSlotUI journalSlotUI2 in array)
			{
				journalSlotUI2.Init(journal);
			}
			JournalLookRune[] array2 = pageRunes;
			foreach (JournalLookRune journalLookRune in array2)
			{
				journalLookRune.Init();
			}
			isDisplayed = false;
			isLinkedPage = false;
			array = pageSlots;
			foreach (JournalSlotUI journalSlotUI3 in array)
			{
				if (languageController.GetLanguageData(journalSlotUI3.language).GetRuneData(journalSlotUI3.runeId).GetDefinition()
					.isLinkedRune)
				{
					isLinkedPage = true;
					break;
				}
			}
		}

		public void Display(bool newIsDisplayed)
		{
			isDisplayed = newIsDisplayed;
			ResumeSlotRune(isDisplayed);
			if ((UnityEngine.Object)leftPage != (UnityEngine.Object)null)
			{
				((Component)leftPage).gameObject.SetActive(isDisplayed);
			}
			if ((UnityEngine.Object)rightPage != (UnityEngine.Object)null)
			{
				((Component)rightPage).gameObject.SetActive(isDisplayed);
			}
			UpdateSlotBoxes();
		}

		public void ResumeSlotRune(bool display)
		{
			JournalSlotUI[] array = pageSlots;
			foreach (JournalSlotUI journalSlotUI in array)
			{
				journalSlotUI.Resume(display);
			}
			JournalLookRune[] array2 = pageRunes;
			foreach (JournalLookRune journalLookRune in array2)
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
			GameController gameController;
			if (isDisplayed)
			{
				gameController = GameController.GetInstance();
				gameController.GetJournal().ShowSlotBoxes(pageSlots);
			}
		}

		public void TryValidPage()
		{
			bool flag = true;
			JournalSlotUI[] array = pageSlots;
			foreach (JournalSlotUI journalSlotUI in array)
			{
				if (!journalSlotUI.CanValid())
				{
					flag = false;
					break;
				}
			}
			GameController gameController;
			if (flag)
			{
				gameController = GameController.GetInstance();
				gameController.GetJournal().ValidPage(pageSlots);
				return;
			}
			bool flag2 = true;
			JournalSlotUI[] array2 = pageSlots;
			foreach (JournalSlotUI journalSlotUI2 in array2)
			{
				if (journalSlotUI2.IsEmpty())
				{
					flag2 = false;
					break;
				}
			}
			if (!flag2)
			{
				return;
			}
			JournalSlotUI[] array3 = pageSlots;
			foreach (JournalSlotUI journalSlotUI3 in array3)
			{
				journalSlotUI3.StartWrongAnimation();
				gameController = GameController.GetInstance();
				gameController.PlayGlobalSound("Play_runes_incorrect");
			}
		}

		public bool IsValid()
		{
			JournalSlotUI[] array = pageSlots;
			foreach (JournalSlotUI journalSlotUI in array)
			{
				if (!journalSlotUI.IsValid())
				{
					return false;
				}
			}
			return true;
		}

		public bool IsOnLinkPage()
		{
			JournalSlotUI[] array = pageSlots;
			foreach (JournalSlotUI journalSlotUI in array)
			{
				if ((UnityEngine.Object)journalSlotUI.lookRunes != (UnityEngine.Object)null)
				{
					return true;
				}
			}
			return false;
		}

		public JournalSlotUI SearchSlot(int runeId, bool testAssignedId)
		{
			JournalSlotUI[] array = pageSlots;
			foreach (JournalSlotUI journalSlotUI in array)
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

	public JournalOnglet ongletLeft;

	public JournalOnglet ongletRight;

	public JournalOnglet ongletActive;

	public string languageTrigger;

	public JournalPage[] pages;

	public JournalPage[] availablePages;

	public Sprite ongletActiveSprite;

	public Sprite ongletValidatedSprite;

	public JournalKeyUI[] keys;

	public int nbRaw;

	public int nbLine;

	public bool firstRawUp;

	public bool addOnLine2;

	private int currentPageId;

	private bool hasSeveralLanguages;

	private UIHexaBrowser padBrowser;

	private bool flagToValid;
	public void Init(Journal journal)
	{
		LanguageData languageData = GameController.GetInstance().GetLanguageController().GetLanguageData(language);
		JournalKeyUI[] array = keys;
		foreach (JournalKeyUI journalKeyUI in array)
		{
			journalKeyUI.Init(languageData);
		}
		currentPageId = 0;
		JournalPage[] array2 = pages;
		foreach (JournalPage journalPage in array2)
		{
			journalPage.Init(journal);
		}
		padBrowser = null;
		flagToValid = false;
	}

	public void Resume(LanguageType targetLanguage, bool newHasSeveralLanguages, bool hasAvailablePage)
	{
		LanguageData languageData = GameController.GetInstance().GetLanguageController().GetLanguageData(language);
		int[] runesOrder = languageData.GetRunesOrder(keys.Length);
		for (int i = 0; i < runesOrder.Length; i++)
		{
			keys[i].runeId = runesOrder[i];
			keys[i].ChangeRuneId();
		}
		hasSeveralLanguages = newHasSeveralLanguages;
		JournalPage[] array = pages;
		foreach (JournalPage journalPage in array)
		{
			journalPage.Display(newIsDisplayed: false);
		}
		if (hasAvailablePage)
		{
			HashSet<int> availablePageIds = languageData.GetAvailablePages();
			int num = 0;
			availablePages = new JournalPage[availablePageIds.Count];
			foreach (int item in availablePageIds)
			{
				if (num >= pages.Length)
				{
					break;
				}
				if (item < pages.Length)
				{
					availablePages[num] = pages[item];
					if (targetLanguage == language && currentPageId == num)
					{
						availablePages[currentPageId].Display(newIsDisplayed: true);
					}
					else
					{
						availablePages[num].ResumeSlotRune(display: false);
					}
					num++;
				}
			}
			for (int k = num; k < availablePageIds.Count; k++)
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

	public void UpdateRunes(LanguageType targetLanguage)
	{
		if (targetLanguage == language && GetState() != LanguageData.LanguageDataState.UNKNOW)
		{
			((Component)this).gameObject.SetActive(true);
			JournalKeyUI[] array = keys;
			foreach (JournalKeyUI journalKeyUI in array)
			{
				journalKeyUI.Resume();
			}
		}
		else
		{
			JournalKeyUI[] array = keys;
			foreach (JournalKeyUI journalKeyUI2 in array)
			{
				journalKeyUI2.ForceExit();
			}
			((Component)this).gameObject.SetActive(false);
		}
	}

	public JournalKeyUI[] GetKeys()
	{
		return keys;
	}

	public void Loop()
	{
		JournalKeyUI[] array = keys;
		foreach (JournalKeyUI journalKeyUI in array)
		{
			journalKeyUI.Loop();
		}
	}

	public LanguageData.LanguageDataState GetState()
	{
		return GameController.GetInstance().GetLanguageController().GetLanguageData(language)
			.GetState();
	}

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

	public void ClosePages()
	{
		if (availablePages.Length != 0 && availablePages[currentPageId] != null)
		{
			availablePages[currentPageId].Display(newIsDisplayed: false);
		}
		GameController.GetInstance().GetJournal().HideSlotBoxes();
	}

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
			if (journalPage == null || (UnityEngine.Object)journalPage.leftPage == (UnityEngine.Object)null)
			{
				journal.leftIllustration.sprite = null;
			}
			else
			{
				journal.leftIllustration.sprite = journalPage.leftPage.illustration;
			}
			if (journalPage == null || (UnityEngine.Object)journalPage.rightPage == (UnityEngine.Object)null)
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

	public void SelectPage(int newPageId)
	{
		if (newPageId == -1)
		{
			int num = 0;
			currentPageId = 0;
			HashSet<int> availablePages = GameController.GetInstance().GetLanguageController().GetLanguageData(language)
				.GetAvailablePages();
			foreach (int item in availablePages)
			{
				if (!pages[Mathf.Clamp(item, 0, pages.Length - 1)].IsValid())
				{
					currentPageId = Mathf.Clamp(num, 0, pages.Length);
					break;
				}
				num++;
			}
			return;
		}
		int num2 = 0;
		HashSet<int> availablePages2 = GameController.GetInstance().GetLanguageController().GetLanguageData(language)
			.GetAvailablePages();
		foreach (int item2 in availablePages2)
		{
			if (item2 == newPageId)
			{
				currentPageId = Mathf.Clamp(num2, 0, pages.Length);
				break;
			}
			num2++;
		}
	}

	public JournalPage GetPage(int pageId)
	{
		return pages[pageId];
	}

	public void AssignKey(int runeId, JournalSlotUI targetSlot, bool tryToValidate)
	{
		JournalKeyUI journalKeyUI = SearchKey(runeId);
		if (!((UnityEngine.Object)journalKeyUI == (UnityEngine.Object)null))
		{
			journalKeyUI.AssignKey(targetSlot, tryToValidate);
		}
	}

	public void UnassignKey(int runeId)
	{
		JournalKeyUI journalKeyUI = SearchKey(runeId);
		if (!((UnityEngine.Object)journalKeyUI == (UnityEngine.Object)null))
		{
			journalKeyUI.UnassignKey();
		}
	}

	public void ValidKey(int runeId)
	{
		JournalKeyUI journalKeyUI = SearchKey(runeId);
		if ((UnityEngine.Object)journalKeyUI != (UnityEngine.Object)null)
		{
			journalKeyUI.ValidKey();
		}
	}

	public JournalKeyUI SearchKey(int runeId)
	{
		JournalKeyUI[] array = keys;
		foreach (JournalKeyUI journalKeyUI in array)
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

	public JournalSlotUI SearchSlot(int runeId, bool testAssignedId)
	{
		JournalSlotUI journalSlotUI = null;
		JournalPage[] array = pages;
		foreach (JournalPage journalPage in array)
		{
			journalSlotUI = journalPage.SearchSlot(runeId, testAssignedId);
			if ((UnityEngine.Object)journalSlotUI != (UnityEngine.Object)null)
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
		JournalPage[] array = availablePages;
		foreach (JournalPage journalPage in array)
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
			OverableUI[][] array = new OverableUI[nbLine + (addOnLine2 ? 1 : 0)][];
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = new OverableUI[nbRaw];
			}
			int num = 0;
			int num2 = 0;
			JournalKeyUI[] array2 = keys;
			foreach (JournalKeyUI journalKeyUI in array2)
			{
				if (addOnLine2 && num2 % 2 == 0 && num == nbLine)
				{
					array[num][num2] = null;
					num2++;
					array[0][num2] = journalKeyUI;
					num = 1;
					continue;
				}
				array[num][num2] = journalKeyUI;
				num++;
				if (num >= array.Length)
				{
					num = 0;
					num2++;
				}
			}
			padBrowser = new UIHexaBrowser(GetInstanceID(), array, newOffsetRaw: false, firstRawUp, newHavePage: true, newId);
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

	public int GetBrowserBulleId()
	{
		if (padBrowser == null)
		{
			return 0;
		}
		return padBrowser.GetBrowserBulleId();
	}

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
