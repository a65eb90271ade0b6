/*
 * Rune tile that can be dragged onto a card slot and also serves as its own rune tooltip. Init
 * loads the rune's data from the RECLUS language and shows its large sprite. On a drop, QuitDrag
 * asks the target slot to accept the rune and, on success, shows the drop marker over that slot.
 * Loop then reads that marker every frame to swap the tile for an empty placeholder, and once the
 * rune is placed it cannot be dragged again. SurvivorCardUI calls Resume, Loop and Quit to reset,
 * update and close each tile.
 */
using UnityEngine;
using UnityEngine.UI;

public class SurvivorCardRuneUI : RollButtonUI, AbstractRuneTip, DragableUI {
	
	public Image runeImg;
	public int runeId;
	public Image dragImg;
	public Image backImg;
	public Image emptyImg;
	public SurvivorCardDropUI drop;

	/// <summary>
	/// Slots handed to SurvivorCardSlotBrowser so a pad can move between them during a drag.
	/// </summary>
	private SurvivorCardSlotUI[] slots;

	private LanguageData language;
	private RuneData runeData;

	/// <summary>
	/// Shared cursor image owned by SurvivorCardUI. Each rune puts its own sprite on it when a drag
	/// starts.
	/// </summary>
	private Image dragCursorImg;

	public void Init (SurvivorCardSlotUI[] newSlots, Image newDragCursorImg) {
		
		gameObject.SetActive (true);
		InitRoll ();

		slots = newSlots;
		dragCursorImg = newDragCursorImg;

		language = GameController.GetInstance ().GetLanguageController ().GetLanguageData (LanguageType.RECLUS);
		runeData = language.GetRuneData (runeId);

		// If the id is unknown to the language, runeImg keeps whatever sprite it already had.
		if (runeData != null) {
			runeImg.gameObject.SetActive (true);
			runeImg.sprite = runeData.GetLargeRune ();
		}

		drop.Init (runeId);

	}

	public void Resume () {
		
		InitRoll ();

		dragImg.gameObject.SetActive (false);
		runeImg.gameObject.SetActive (true);
		backImg.gameObject.SetActive (true);
		emptyImg.gameObject.SetActive (false);

		drop.Resume ();

	}

	public void Loop () {
		
		LoopRoll ();

		drop.Loop ();
		// The tile's visibility is driven entirely by the drop marker, so resetting the marker is
		// enough to bring the rune back.
		if (drop.IsUsed ()) {
			runeImg.gameObject.SetActive (false);
			backImg.gameObject.SetActive (false);
			emptyImg.gameObject.SetActive (true);
		} else {
			runeImg.gameObject.SetActive (true);
			backImg.gameObject.SetActive (true);
			emptyImg.gameObject.SetActive (false);
		}

	}

	public void Quit () {
		ForceExit ();
		drop.Quit ();
		runeImg.gameObject.SetActive (true);
		backImg.gameObject.SetActive (true);
		emptyImg.gameObject.SetActive (false);
	}

	public override void CheckClick () {
		
		// A rune already placed in a slot cannot be picked up again until a reset.
		if (!drop.IsUsed ()) {
			InputsController inputsController = GameController.GetInstance ().GetInputsController ();
			if (inputsController.OnStartDrag ()) {
				inputsController.EnterDragUI (this);
			}
		}

	}

	public override bool IsDisplayed () {
		return !drop.IsUsed () && !GameController.GetInstance ().GetInputsController ().IsDragging ();
	}

	public override InteractiveCursorType GetCursorType () {
		return drop.IsUsed () ? InteractiveCursorType.MOVE : InteractiveCursorType.DRAG;
	}

	public int[] GetRunes () {
		return new int[1] { runeId };
	}

	public string GetTranslation (I18nType type) {
		return runeData.GetTranslation (type);
	}

	public LanguageData GetLanguage () {
		return language;
	}

	public LanguageType GetLanguageType () {
		return language.GetLanguageType ();
	}

	public Vector3 GetPosition () {
		// Tooltip anchor 14 pixels above the tile at 1080p, scaled with the screen height: at 2160
		// pixels it sits 28 pixels above, at 720 pixels about 9.3.
		return GameController.GetInstance ().GetCameraController ().GetCamera ().WorldToScreenPoint (transform.position) + Vector3.up * 14 * Screen.height / 1080;
	}

	public override AbstractRuneTip GetRuneTip () {
		return this;
	}

	public override bool CanOver () {
		return !drop.IsUsed () && GameController.GetInstance ().GetUIController ().closeZoomUI.IsOnZoom ();
	}

	public void StartDrag () {
		GameController.GetInstance ().PlayGlobalSound ("Play_runes_snap", false);
		dragImg.gameObject.SetActive (true);
		dragCursorImg.sprite = runeImg.sprite;
	}

	public void LoopDrag (OverableUI targetUI, ItemReceiver targetItemReceiver) {
		
	}

	public void QuitDrag (OverableUI targetUI, ItemReceiver targetItemReceiver) {

		dragImg.gameObject.SetActive (false);
		// The exact-type check means only a SurvivorCardSlotUI target accepts the drop. A drop
		// anywhere else just ends the drag with the rune unplaced.
		if (targetUI != null && targetUI.GetType ().Equals (typeof(SurvivorCardSlotUI))) {
			SurvivorCardSlotUI slot = (SurvivorCardSlotUI)targetUI;
			if (slot.TryAddRune (runeId)) {
				drop.Show (slot);
				GameController.GetInstance ().PlayGlobalSound ("Play_runes_slot", false);
			} else {
				GameController.GetInstance ().PlayGlobalSound ("Play_runes_incorrect", false);
			}
			// The slot's hover is cleared whether or not the rune was accepted.
			slot.ForceExit ();
		}

	}

	public override bool ForceCusorOn () {
		return false;
	}

	public override string GetOverSoundEvent () {
		return "Play_runes_hover";
	}

	public bool IsKeyRune () {
		return true;
	}

	public AbstractDragBrowser GetOnDragBrowser () {
		return new SurvivorCardSlotBrowser (this, slots);
	}

	public Transform GetTransform () {
		return transform;
	}

	public RuneData GetRuneData () {
		return runeData;
	}

	public SpeechLine GetSpeechLine () {
		return null;
	}

	public override bool DisplayToolTip () {
		return !GameController.GetInstance ().GetInputsController ().IsDragging ();
	}

}
