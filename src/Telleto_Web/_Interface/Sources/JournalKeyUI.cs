/*
 * A draggable rune key in a language's key panel, tied to one rune by runeId through the language
 * set in Init. An Animator mirrors the rune's state (new, active, assigned, validated), and the
 * methods that change that state keep the animator and the RuneData in step. A click either opens
 * the annotation panel, clears the rune from every slot holding it, or enters drag mode through
 * the inputs controller. StartDrag, LoopDrag and QuitDrag then run the drag, and dropping on a
 * free slot box places the rune there. Assigning can start validation of the slot's language page,
 * and the valid and add-rune steps then report back to the Journal.
 */
using UnityEngine;
using UnityEngine.UI;

public class JournalKeyUI : RollButtonUI, AbstractRuneTip, DragableUI
{
	public Image runeImg;
	/// <summary>
	/// Set by the owning JournalLanguageUI from the language's rune order. Call ChangeRuneId after
	/// changing it.
	/// </summary>
	public int runeId;

	/// <summary>
	/// Null when the language has no data for runeId. Several members check for null, but
	/// CheckClick, AssignKey and GetCursorType read it directly.
	/// </summary>
	private RuneData runeData;

	private Animator animator;

	private LanguageData language;

	/// <summary>
	/// Init must run before Resume, AssignKey or the other state changers, because it binds the
	/// language and fetches the animator.
	/// </summary>
	public void Init(LanguageData newLanguage)
	{
		language = newLanguage;
		gameObject.SetActive(true);
		InitRoll();
		ChangeRuneId();
		animator = GetComponent<Animator>();
	}

	/// <summary>
	/// A null result leaves the image as it was and does not hide it.
	/// </summary>
	public void ChangeRuneId()
	{
		runeData = language.GetRuneData(runeId);
		if (runeData != null)
		{
			runeImg.gameObject.SetActive(true);
			runeImg.sprite = runeData.GetLargeRune();
		}
	}

	public void Resume()
	{
		over.gameObject.SetActive(false);
		isOver = false;
		if (runeData != null)
		{
			// WaitLinked is true only for a linked rune whose partner rune is not yet translated.
			// State takes the RuneStateData value as an integer.
			animator.SetBool("WaitLinked", runeData.GetDefinition().isLinkedRune && !runeData.GetLinkedRune().IsTranslated());
			animator.SetInteger("State", (int)runeData.GetState());
		}
	}

	public void AddRune()
	{
		if (runeData != null)
		{
			animator.SetTrigger("AddRune");
			GameController.GetInstance().PlayGlobalSound("Play_journal_rune_pop");
		}
	}

	public bool IsNew()
	{
		if (runeData == null)
		{
			return false;
		}
		return runeData.GetState() == RuneStateData.NEW;
	}

	public void Loop()
	{
		if (!GameController.GetInstance().GetJournal().IsClosed())
		{
			LoopRoll();
		}
	}

	/// <summary>
	/// The animator is updated only while active, but the RuneData is always assigned. Validation
	/// of the slot's language page runs only when tryToValidate is set and the slot has rune data;
	/// both operands of `&amp;` are evaluated.
	/// </summary>
	public void AssignKey(JournalSlotUI targetSlot, bool tryToValidate)
	{
		if (animator.isActiveAndEnabled)
		{
			animator.SetInteger("State", (int)RuneStateData.ASSIGNATED);
		}
		runeData.AssignSlot(targetSlot);
		if (targetSlot.GetRuneData() != null & tryToValidate)
		{
			GameController.GetInstance().GetJournal().GetJournalLanguageUI(targetSlot.GetRuneData().GetLanguageType())
				.TryValidPage();
		}
	}

	public void UnassignKey()
	{
		if (animator.isActiveAndEnabled)
		{
			animator.SetInteger("State", (int)RuneStateData.ACTIVE);
		}
		runeData.UnAssignSlot();
	}

	public void ValidKey()
	{
		if (animator.isActiveAndEnabled)
		{
			animator.SetInteger("State", (int)RuneStateData.VALIDATED);
		}
	}

	public void LaunchHalo()
	{
		Animator keyValidHalo = GameController.GetInstance().GetJournal().keyValidHalo;
		keyValidHalo.transform.position = transform.position;
		keyValidHalo.gameObject.SetActive(true);
	}

	/// <summary>
	/// Marks the slot valid, hides the halo that LaunchHalo placed over this key, then lets the
	/// Journal move on to the next slot.
	/// </summary>
	public void OnEndValidAnimation()
	{
		Journal journal = GameController.GetInstance().GetJournal();
		runeData.ValidSlot();
		journal.keyValidHalo.gameObject.SetActive(false);
		journal.ValidNextSlot(runeData);
	}

	public override void CheckClick()
	{
		GameController instance = GameController.GetInstance();
		InputsController inputsController = instance.GetInputsController();
		// Keys that are new, unknown or validated ignore clicks.
		if (runeData.GetState() != RuneStateData.ACTIVE && runeData.GetState() != RuneStateData.ASSIGNATED)
		{
			return;
		}
		if (inputsController.IsShortcutAnnotation())
		{
			instance.GetJournal().feedBack.SetKey(this);
			instance.GetUIController().annotationUI.Show(runeData);
			OnOverOut();
		}
		else if (inputsController.IsShortcutDeleteRune() && runeData.GetState() == RuneStateData.ASSIGNATED)
		{
			JournalLanguageUI journalLanguageUI = instance.GetJournal().GetJournalLanguageUI(language.GetLanguageType());
			// Searches the assigned slots again after each Unselect until none holds this rune, so
			// every slot holding this rune is cleared. The key itself is unassigned once, after
			// the loop.
			for (JournalSlotUI journalSlotUI = journalLanguageUI.SearchSlot(runeId, testAssignedId: true); journalSlotUI != null; journalSlotUI = journalLanguageUI.SearchSlot(runeId, testAssignedId: true))
			{
				journalSlotUI.Unselect(unselectKey: false);
			}
			UnassignKey();
			instance.PlayGlobalSound("Play_journal_runes_unslot");
		}
		else if (inputsController.OnStartDrag())
		{
			instance.GetInputsController().EnterDragUI(this);
		}
	}

	public override bool IsDisplayed()
	{
		GameController instance = GameController.GetInstance();
		if (instance.GetJournal().IsOpened() && runeData != null)
		{
			// Pads show keys in every state so the browser grid stays complete. A mouse only shows
			// keys that are active, assigned or validated. Every key hides while dragging or while
			// the annotation panel is open.
			if (instance.GetInputsController().GetControllerType() != InputsController.ControllerType.MOUSE || runeData.GetState() == RuneStateData.ACTIVE || runeData.GetState() == RuneStateData.ASSIGNATED || runeData.GetState() == RuneStateData.VALIDATED)
			{
				if (!instance.GetInputsController().IsDragging())
				{
					return !instance.GetUIController().annotationUI.IsOpen();
				}
				return false;
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// Turns a NEW rune into ACTIVE, then makes the Journal recount its new keys.
	/// </summary>
	public void EndAddRuneAnimation()
	{
		if (runeData != null)
		{
			runeData.SetState(RuneStateData.ACTIVE);
		}
		GameController.GetInstance().GetJournal().UpdateNewKeys();
	}

	public override InteractiveCursorType GetCursorType()
	{
		if (runeData.GetState() == RuneStateData.ACTIVE || runeData.GetState() == RuneStateData.ASSIGNATED)
		{
			return InteractiveCursorType.BUTTON;
		}
		return InteractiveCursorType.MOVE;
	}

	public int[] GetRunes()
	{
		return new int[1] { runeId };
	}

	public string GetTranslation(I18nType type)
	{
		return runeData.GetTranslation(type);
	}

	public RuneStateData GetState()
	{
		if (runeData == null)
		{
			return RuneStateData.UNKNOWN;
		}
		return runeData.GetState();
	}

	public LanguageData GetLanguage()
	{
		return language;
	}

	public LanguageType GetLanguageType()
	{
		return language.GetLanguageType();
	}

	/// <summary>
	/// Puts the anchor 7 px above the key at 1080 p, scaled with screen height: at 2160 p it is 14
	/// px above.
	/// </summary>
	public Vector3 GetPosition()
	{
		return transform.position + Vector3.up * 7f * Screen.height / 1080f;
	}

	public override AbstractRuneTip GetRuneTip()
	{
		// Unknown and new runes give no rune tip.
		if (runeData != null && runeData.GetState() != RuneStateData.UNKNOWN && runeData.GetState() != RuneStateData.NEW)
		{
			return this;
		}
		return null;
	}

	public override bool CanOver()
	{
		return true;
	}

	public void StartDrag()
	{
		GameController instance = GameController.GetInstance();
		instance.PlayGlobalSound("Play_runes_snap");
		instance.GetJournal().keyDrag.Show(runeData, transform.position, displayed: false);
	}

	public void LoopDrag(OverableUI targetUI, ItemReceiver targetItemReceiver)
	{
		// The drag image hides while the cursor is back over the key it came from, and any hover
		// on this key is dropped once the cursor leaves it.
		bool overSelf = targetUI != null && targetUI.GetInstanceId() == GetInstanceId();
		GameController.GetInstance().GetJournal().keyDrag.Loop(!overSelf);
		if (isOver && !overSelf)
		{
			OnOverOut();
		}
	}

	public void QuitDrag(OverableUI targetUI, ItemReceiver targetItemReceiver)
	{
		GameController instance = GameController.GetInstance();
		if (targetUI != null)
		{
			// The exact type test means subclasses of JournalSlotBoxUI are not treated as slot
			// boxes. A validated box refuses the drop.
			if (targetUI.GetType() == typeof(JournalSlotBoxUI))
			{
				JournalSlotBoxUI journalSlotBoxUI = (JournalSlotBoxUI)targetUI;
				if (!journalSlotBoxUI.IsValidated())
				{
					journalSlotBoxUI.GetSlotUI().Select(runeData, tryToValidate: true);
					instance.PlayGlobalSound("Play_runes_slot");
				}
			}
			else if (GetInstanceId() == targetUI.GetInstanceId())
			{
				// Dropping a key on itself opens the annotation panel, the same as the annotation
				// shortcut.
				instance.GetJournal().feedBack.SetKey(this);
				instance.GetUIController().annotationUI.Show(runeData);
				OnOverOut();
			}
		}
		// The drag image is hidden on every drop, whatever the target.
		instance.GetJournal().keyDrag.Hide();
	}

	public override bool ForceCusorOn()
	{
		return true;
	}

	public override string GetOverSoundEvent()
	{
		return "Play_runes_hover";
	}

	public bool IsKeyRune()
	{
		return true;
	}

	public AbstractDragBrowser GetOnDragBrowser()
	{
		return GameController.GetInstance().GetJournal().GetPageSlotBrowser(this);
	}

	public Transform GetTransform()
	{
		return transform;
	}

	public RuneData GetRuneData()
	{
		return runeData;
	}

	public SpeechLine GetSpeechLine()
	{
		return null;
	}

	public override bool DisplayToolTip()
	{
		return true;
	}
}
