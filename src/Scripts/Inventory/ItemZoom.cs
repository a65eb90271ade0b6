/*
 * Zoomed 3D view of one inventory item that the player can rotate by dragging horizontally, with
 * look runes attached to a pivot. Init stores the rotation speed, sets up the runes and resets the
 * rotation, then Resume hides the view again. Show registers the runes' inscriptions with the
 * language data and makes the view visible. CheckClick starts a drag, StartDrag records the cursor
 * X, and each LoopDrag turns cursor movement into an angle kept between 0 and 360 degrees.
 */
using UnityEngine;

public class ItemZoom : MonoBehaviour, LookElement, OverableUI, OverableInteractive, DragableUI
{
    public ItemType type;
    public Transform itemRotationPivot;
    public Vector3 rotationDirection;
    public bool keepOrientation;
    public Transform lookRunePivot;
    public InventoryLookRune[] lookRunes;
    public PostEffectMaskMesh pulseMesh;

	/// <summary>
	/// Degrees added per unit of cursor X movement.
	/// </summary>
	private float rotationSpeed;

	/// <summary>
	/// Accumulated angle in degrees, kept in [0, 360) by LoopDrag.
	/// </summary>
	private float rotationRate;
	private float prevDragPos;

	public void Init(float newRotationSpeed)
    {
		rotationSpeed = newRotationSpeed;
        // The object is active while the runes initialize; Resume at the end deactivates it again.
        gameObject.SetActive(true);

        foreach(InventoryLookRune lookRune in lookRunes)
        {
            lookRune.Init(lookRunePivot);
        }
        itemRotationPivot.localEulerAngles = new Vector3(0f, 0f, 0f);
		rotationRate = 0.0f;

		Resume();
    }

    public void Resume()
    {
		// With keepOrientation, the rotation from the last view is kept between openings.
		if (!keepOrientation)
		{
			itemRotationPivot.localEulerAngles = new Vector3(0f, 0f, 0f);
			rotationRate = 0.0f;
		}

        foreach (InventoryLookRune lookRune in lookRunes)
        {
            lookRune.Resume();
        }
        gameObject.SetActive(false);
    }

    public void Loop()
    {
        if (gameObject.activeSelf && pulseMesh != null)
        {
            pulseMesh.intensity = GameController.GetInstance().GetUIController().inventoryPulse.GetPulseValue();
        }
    }

    public void Show()
    {
		LanguageController languageController = GameController.GetInstance().GetLanguageController();
		foreach (InventoryLookRune lookRune in lookRunes)
		{
			// Each rune's inscription is added to the language data of its own language before the
			// view appears.
			languageController.GetLanguageData(lookRune.inscription.inscription.language).AddRunes(lookRune.inscription.inscription);
		}
		gameObject.SetActive(true);
    }

	/// <summary>
	/// Always leaves the UI and reports true, whatever forceExit is.
	/// </summary>
	public bool AutoExit(bool forceExit)
	{
		GameController.GetInstance().GetInputsController().ExitUI(this);
        return true;
    }

	public bool ForceCusorOn()
	{
		return false;
	}

	public InteractiveCursorType GetCursorType()
	{
		return InteractiveCursorType.DRAG;
	}

	public int GetInstanceId()
	{
		return gameObject.GetInstanceID();
	}

	public LookInteractive GetLookInteractive()
	{
		return null;
	}

	public bool IsDisplayed()
	{
		GameController gameController = GameController.GetInstance();
		Inventory inventory = gameController.GetInventory();
		UIController uiController = gameController.GetUIController();
		// Interactive only when the inventory is opened, not animating, and the main menu is
		// closed.
		return inventory.IsOpened() && !inventory.OnAnimation() && !uiController.mainMenu.IsOpen();
	}

	public void OnEnter()
	{
		GameController.GetInstance().GetInputsController().EnterUI(this);
	}

	public void CheckClick()
	{
		if (IsDisplayed())
		{
			InputsController inputsController = GameController.GetInstance().GetInputsController();
			// Starting a drag registers this view with the inputs controller as the dragged UI.
			if (inputsController.OnStartDrag())
			{
				inputsController.EnterDragUI(this);
			}
		}
	}

	public void StartDrag()
	{
		prevDragPos = GameController.GetInstance().GetInputsController().GetCursorPosition().x;
	}

	public void LoopDrag(OverableUI targetUI, ItemReceiver targetItemReceiver)
	{
		float newDragPos = GameController.GetInstance().GetInputsController().GetCursorPosition().x;
		// Moving the cursor left increases the angle; for example, prev 100 and new 90 with speed
		// 0.5 add 5 degrees.
		rotationRate += (prevDragPos - newDragPos) * rotationSpeed;
		prevDragPos = newDragPos;

		// Raises negative values before the modulo, since C# % keeps the sign: -10 becomes 350.
		while (rotationRate < 0.0f)
		{
			rotationRate += 360.0f;
		}
		// Values of 360 or more wrap, so 370 becomes 10.
		rotationRate %= 360.0f;

		// The angles are set absolutely from rotationRate, replacing whatever rotation the pivot
		// had before.
		itemRotationPivot.localEulerAngles = rotationDirection * rotationRate;
	}

	public void QuitDrag(OverableUI targetUI, ItemReceiver targetItemReceiver)
	{
		
	}

	public void OnOver()
	{
		GameController.GetInstance().PlayGlobalSound("Play_world_hover", true);
	}

	public bool TryOpenJournal()
	{
		return false;
	}

	public AbstractDragBrowser GetOnDragBrowser()
	{
		return null;
	}

	public Transform GetTransform()
	{
		return transform;
	}
}
