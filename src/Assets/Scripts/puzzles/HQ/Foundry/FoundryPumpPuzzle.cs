/*
 * Drag lever that builds pressure. A stroke from snap 0 to snap 1 while fluidSwitch is on adds 20
 * to a level kept in 0..160. After downBeginTime the level leaks at downRate per second. A
 * smoothed copy drives the needle and the lamp, and IsPumped is true at 125 or more. A released
 * lever eases back to rest. FoundryPuzzle calls Loop each frame and reads IsPumped before allowing
 * a launch.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class FoundryPumpPuzzle : AbstractRotateElementPuzzle, AbstractPostEffectMaskMesh
{
	public MeshRenderer rollMesh;
	public Transform needle;
	public InvisibleSwitch fluidSwitch;
	public GameObject ampouleOn;
	public GameObject ampouleOff;
	public float downRate;
	public float downBeginTime;
	public float smoothRate;

	private Vector3 initialForward;
	private bool previousDown;
	private float level;
	private float smoothLevel;
	private float downBeginTimeLeft;

	//========================================================================
	public void Init(AbstractPuzzle newPuzzle)
	{
		InitDragElement(newPuzzle);
		// The forward vector at Init is the zero reference for GetCurrentRotation.
		initialForward = transform.forward;
	}

	public void Resume()
	{
		ForceTarget(0);
		ampouleOn.SetActive(false);
		ampouleOff.SetActive(true);
		// Starting with previousDown true means the lever must reach snap 0 before its first
		// stroke can count.
		previousDown = true;
		level = 0;
		smoothLevel = 0;
		downBeginTimeLeft = 0;
		needle.localEulerAngles = new Vector3(0, 0, -80);
	}

	public void Loop()
	{
		if (!GameController.GetInstance().GetInputsController().IsDragging())
		{
			if (snapedPosition != 0)
			{
				// The lever moves a share of Time.deltaTime × 10 of the way from its current angle
				// toward rotationOffset. snapedPosition is held at -1 during the return so the
				// stroke logic sees no snap. Once within 1 degree, ForceTarget(0) settles it.
				float angle = Mathf.Lerp(rotationOffset, GetCurrentRotation(), Time.deltaTime * 10);
				snapedPosition = -1;
				RotateElement(angle);

				if (Mathf.Abs(angle - rotationOffset) < 1)
				{
					ForceTarget(0);
				}
			}
		}

		if (previousDown)
		{
			if (snapedPosition == 0)
			{
				previousDown = false;
			}
		}
		else
		{
			if (snapedPosition == 1)
			{
				if (fluidSwitch.GetState() == 1)
				{
					// Strokes count only with the fluid switch on. Seven quick strokes reach 140,
					// while six reach only 120, below the 125 IsPumped threshold.
					level += 20;
					downBeginTimeLeft = downBeginTime;
					PlaySound(2);
				}
				previousDown = true;
			}
		}

		// While the puzzle is busy, the level, the leak delay and the smoothing are all frozen.
		if (!puzzle.OnAction())
		{
			if (downBeginTimeLeft > 0)
			{
				downBeginTimeLeft -= Time.deltaTime;
			}
			else
			if (level > 0)
			{
				level -= Time.deltaTime * this.downRate;
			}
			level = Mathf.Clamp(level, 0, 160);
			smoothLevel = Mathf.Lerp(smoothLevel, level, Time.deltaTime * smoothRate);
		}
		// The needle swings from -80 degrees at empty to +80 degrees at the 160 cap.
		needle.localEulerAngles = new Vector3(0, 0, smoothLevel - 80);

		if (IsPumped())
		{
			ampouleOn.SetActive(true);
			ampouleOff.SetActive(false);
		}
		else
		{
			ampouleOn.SetActive(false);
			ampouleOff.SetActive(true);
		}
	}

	public void ForceLevelUp()
	{
		// Setting both values skips the smoothing, so IsPumped is true at once.
		level = 160;
		smoothLevel = level;
	}

	public bool IsPumped()
	{
		// The threshold uses the smoothed level, so the lamp lags a little behind the strokes.
		return smoothLevel >= 125;
	}

	//=================================================================================
	public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
	{
		GameController instance = GameController.GetInstance();

		if (instance.IsInGame())
		{
			if (IsActiveRune())
			{
				commandBuffer.DrawRenderer(rollMesh, instance.GetUIController().outlineBloomMat);
			}
		}
	}

	protected override bool IsActiveRune()
	{
		return !puzzle.OnAction();
	}

	public override void OnEnter()
	{
		if (IsActiveRune())
		{
			GameController.GetInstance().GetInputsController().EnterUI(this);
			PostEffectMaskRenderer.AddBloom(this);
		}
	}

	public override bool AutoExit(bool forceExit)
	{
		GameController.GetInstance().GetInputsController().ExitUI(this);
		PostEffectMaskRenderer.RemoveBloom(this);
		return true;
	}

	public override InteractiveCursorType GetCursorType()
	{
		return InteractiveCursorType.DRAG;
	}

	public override bool IsDisplayed()
	{
		GameController instance = GameController.GetInstance();
		return instance.GetJournal().IsClosed() && !instance.GetInputsController().IsDragging() && !puzzle.IsOnAction();
	}

	public override void CheckClick()
	{
		InputsController inputsController = GameController.GetInstance().GetInputsController();

		if (!IsDisplayed())
		{
			return;
		}

		if (inputsController.OnStartDrag())
		{
			inputsController.EnterDragUI(this);
		}
	}

	public bool OnlyOneFrame()
	{
		return false;
	}

	//================================================
	public override void RotateElement(float angle)
	{
		transform.localEulerAngles = new Vector3(angle, 0, 0);
	}

	public bool IsKeyRune()
	{
		return false;
	}

	public override ItemReceiver GetItemReceiver()
	{
		return null;
	}

	public override bool CanBeUsedByPlayer()
	{
		return IsActiveRune() && GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom();
	}

	public override bool DisplayCursor()
	{
		return false;
	}

	public override Vector3 GetCursorWorldPosition()
	{
		return transform.position;
	}

	public override bool TryOpenJournal()
	{
		return false;
	}

	public override float GetCurrentRotation()
	{
		// The rotation is measured around the lever's right axis, offset by rotationOffset.
		return Vector3.SignedAngle(initialForward, this.transform.forward, this.transform.right) + rotationOffset;
	}
}
