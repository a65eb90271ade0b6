/*
 * A draggable rosette piece that the player drops onto the rosette, where it snaps to a 0.1-unit
 * grid in the puzzle's local space. StartDrag, PhysicLoop and QuitDrag form the drag cycle.
 * StartDrag hides the piece's own mesh. PhysicLoop raycasts the cursor onto the rosette and moves
 * the piece there, and it shows horizontalMesh as a placement preview only when no trigger contact
 * was reported. QuitDrag keeps the piece where the preview was shown, or sends it back to its
 * starting pose. GetState reports 1 only for a piece that is placed and not being dragged, which
 * is what RosettePuzzle checks to decide the puzzle is solved.
 */
using UnityEngine;
using Rewired;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RosetteElementPuzzle : AbstractPuzzleElement, AbstractPostEffectMaskMesh, DragableUI {

	public MeshRenderer rollMesh;
	public MeshRenderer horizontalMesh;
	public Vector2 centerOffset;


	private MeshRenderer mesh;
	private MeshCollider[] elementColliders;

	/// <summary>
	/// Starting pose captured in Init. Resume and a failed drop restore the piece to it, and the
	/// solved state returns horizontalMesh to its captured position.
	/// </summary>
	private Vector3 initialPosition;
	private Quaternion initialRotation;
	private Vector3 initialHorizontalPosition;

	/// <summary>
	/// Despite its name this holds a bitmask from LayerMask.GetMask, used as the raycast layer
	/// mask, so only colliders on the "Puzzle" layer can be hit.
	/// </summary>
	private int decorsLayer;

	private bool isOnRosette;
	private bool onDrag;

	/// <summary>
	/// Set by StartDrag so that the first PhysicLoop after a drag starts leaves the preview as it
	/// is.
	/// </summary>
	private bool firstLoop;
	/// <summary>
	/// Set by the trigger callbacks and cleared at the end of every PhysicLoop, so it only holds
	/// contacts reported since the previous PhysicLoop.
	/// </summary>
	private bool onCollision;

	private bool clicable;

	private Vector3 takeOffset;

	/// <summary>
	/// Kept from GetOnDragBrowser so PhysicLoop can move the pad cursor back onto the piece while
	/// it is off the rosette.
	/// </summary>
	private PuzzleDragCursorBrowser dragBrowser;

	public void Init (AbstractPuzzle newPuzzle) {

		InitPuzzleElement (newPuzzle);

		transform.parent = puzzle.transform;

		mesh = GetComponent<MeshRenderer> ();
		elementColliders = GetComponents<MeshCollider> ();

		decorsLayer = LayerMask.GetMask ("Puzzle");

		initialPosition = transform.position;
		initialRotation = transform.rotation;
		initialHorizontalPosition = horizontalMesh.transform.position;

		// Resume below sets the active state again from the same puzzle state. This call only
		// matters before Resume runs.
		gameObject.SetActive (newPuzzle.GetState () == 0);
		horizontalMesh.gameObject.SetActive (true);

		takeOffset = Vector2.zero;

		Resume (false);

	}

	/// <summary>
	/// On a solved puzzle the piece is hidden and only horizontalMesh stays visible, at its
	/// original spot. Otherwise the piece returns to its start pose with its own mesh shown, and
	/// its colliders are enabled only when newClicable is true.
	/// </summary>
	public void Resume (bool newClicable) {

		clicable = newClicable;
		isOnRosette = puzzle.GetState () != 0;

		if (isOnRosette) {
			
			gameObject.SetActive (false);
			foreach (var collider in elementColliders) {
				collider.enabled = false;
			}

			horizontalMesh.transform.position = initialHorizontalPosition;

		} else {

			transform.position = initialPosition;
			transform.rotation = initialRotation;
			foreach (var collider in elementColliders) {
				collider.enabled = clicable;
			}

			isOnRosette = false;

		}

		gameObject.SetActive (!isOnRosette);
		mesh.enabled = !isOnRosette;
		horizontalMesh.enabled = isOnRosette;
		onDrag = false;

		onCollision = false;

	}

	public void DrawOnFX (CommandBuffer commandBuffer, bool isBloom) {
		GameController gc = GameController.GetInstance ();
		UIController uiController = gc.GetUIController ();
		// The outline is drawn only while in game, zoomed in and unsolved. It switches to the
		// full-bloom material while a dragged piece touches a trigger, which is the same condition
		// that hides the placement preview.
		if (gc.IsInGame () && puzzle.GetState () == 0 && uiController.closeZoomUI.IsOnZoom ()) {
			if (onCollision && gc.GetInputsController ().IsDragging ()) {
				commandBuffer.DrawRenderer (rollMesh, uiController.outlineFullBloomMat);
			} else {
				commandBuffer.DrawRenderer (rollMesh, uiController.outlineBloomMat);
			}
		}
	}

	public override void OnEnter () {
		GameController.GetInstance ().GetInputsController ().EnterUI (this);
		PostEffectMaskRenderer.AddBloom (this);
	}

	/// <summary>
	/// Undoes OnEnter's UI and bloom registration, and always reports the exit as done.
	/// </summary>
	public override bool AutoExit (bool forceExit) {
		GameController.GetInstance ().GetInputsController ().ExitUI (this);
		PostEffectMaskRenderer.RemoveBloom (this);
		return true;
	}

	public override InteractiveCursorType GetCursorType () {
		if (puzzle != null && puzzle.GetState () > 0) {
			return InteractiveCursorType.RUNES;
		}
		return InteractiveCursorType.DRAG;
	}

	protected override bool IsActiveRune () {
		return false;
	}

	public override bool IsDisplayed () {
		GameController gc = GameController.GetInstance ();
		return clicable && gc.GetJournal ().IsClosed () && !gc.GetInputsController ().IsDragging ();
	}

	public override void CheckClick () {
		if (IsDisplayed ()) {
			InputsController inputsController = GameController.GetInstance ().GetInputsController ();
			if (puzzle.GetState () == 0 && inputsController.OnStartDrag ()) {
				inputsController.EnterDragUI (this);
				PlaySound (0);
			}
		}
	}

	public bool OnlyOneFrame () {
		return GameController.GetInstance ().GetInputsController ().IsDragging ();
	}

	public bool IsKeyRune () {
		return false;
	}

	public override bool TryOpenJournal () {
		return false;
	}

	public override ItemReceiver GetItemReceiver () {
		return null;
	}

	public override bool CanBeUsedByPlayer () {
		return puzzle.GetState () == 0;
	}

	public override bool DisplayCursor () {
		return false;
	}

	public override Vector3 GetCursorWorldPosition () {
		// The piece's visual centre: centerOffset is applied along the piece's own right and up
		// axes, so it follows its rotation.
		return transform.position + transform.right * centerOffset.x + transform.up * centerOffset.y;
	}

	public void StartDrag () {

		GameController gc = GameController.GetInstance ();

		RaycastHit hit;
		// Grabbing a piece that already sits on the rosette keeps the offset between the hit point
		// and the pivot. Any other grab uses the centre offset.
		if (Physics.Raycast(gc.GetCameraController().GetCamera().ScreenPointToRay(gc.GetInputsController().GetCursorPosition()), out hit, float.MaxValue, decorsLayer) && hit.collider.GetComponent<RosettePuzzle>() != null && isOnRosette) {
			takeOffset = hit.point - transform.position;
		} else {
			takeOffset = transform.right * centerOffset.x + transform.up * centerOffset.y;
			if (!isOnRosette) {
				PostEffectMaskRenderer.RemoveBloom (this);
			}
		}

		isOnRosette = false;

		// While dragged, the piece takes the preview's orientation instead of its initial
		// rotation.
		transform.rotation = horizontalMesh.transform.rotation;

		mesh.enabled = false;

		onDrag = true;
		firstLoop = true;

	}

	public void LoopDrag (OverableUI targetUI, ItemReceiver targetItemReceiver) {
		// Bloom is removed by StartDrag when a mouse drag starts off the rosette, and it comes
		// back here once the piece is over the rosette or when a pad is used.
		if (isOnRosette || GameController.GetInstance ().GetInputsController ().GetControllerType () != InputsController.ControllerType.MOUSE) {
			PostEffectMaskRenderer.AddBloom (this);
		}
	}

	public void PhysicLoop () {

		GameController gc = GameController.GetInstance ();

		if (gc.GetInputsController ().IsDragging () && onDrag) {

			if (!firstLoop) {
				// The preview is shown only over the rosette and without trigger contact. Its
				// position is what QuitDrag later reads back through horizontalMesh.enabled.
				horizontalMesh.enabled = isOnRosette && !onCollision;
				if (horizontalMesh.enabled) {
					horizontalMesh.transform.position = transform.position;
				}
			}

			RaycastHit hit;
			if (Physics.Raycast(gc.GetCameraController().GetCamera().ScreenPointToRay(gc.GetInputsController().GetCursorPosition()), out hit, float.MaxValue, decorsLayer) && hit.collider.GetComponent<RosettePuzzle>() != null) {
				takeOffset = transform.right * centerOffset.x + transform.up * centerOffset.y;
				transform.position = hit.point - takeOffset;
				// Snaps local x and y to tenths and flattens z to 0. For example, x = 0.36 gives
				// (int)(4.1) = 4, which is 0.4, and x = 0.34 gives 0.3.
				transform.localPosition = new Vector3 ((int)(transform.localPosition.x * 10 + 0.5f) * 0.1f, (int)(transform.localPosition.y * 10 + 0.5f) * 0.1f, 0);
				isOnRosette = true;
			} else {
				if (dragBrowser != null) {
					// Off the rosette the pad cursor is put back on the piece's centre.
					dragBrowser.ResetPosition (transform.position + transform.right * centerOffset.x + transform.up * centerOffset.y);
				}
				isOnRosette = false;
			}

		}

		onCollision = false;
		firstLoop = false;

	}

	public void QuitDrag (OverableUI targetUI, ItemReceiver targetItemReceiver) {
		// The last preview visibility decides the drop: with no preview shown, the piece reverts
		// to its start pose and its mesh is shown again.
		isOnRosette = horizontalMesh.enabled;
		if (!isOnRosette) {
			transform.position = initialPosition;
			transform.rotation = initialRotation;
			mesh.enabled = true;
		}
		PlaySound (1);
		onDrag = false;
	}

	public AbstractDragBrowser GetOnDragBrowser () {
		// A placed piece starts the cursor on its centre. A piece not yet placed starts it at the
		// puzzle's origin.
		if (isOnRosette) {
			dragBrowser = new PuzzleDragCursorBrowser (this, GetInstanceID (), puzzle.transform, transform.position + transform.right * centerOffset.x + transform.up * centerOffset.y);
		} else {
			dragBrowser = new PuzzleDragCursorBrowser (this, GetInstanceID (), puzzle.transform, puzzle.transform.position);
		}
		return dragBrowser;
	}

	public Transform GetTransform () {
		return transform;
	}

	public override int GetState () {
		// Solved only when the piece is over the rosette, its preview is visible and it is not
		// being dragged.
		return isOnRosette && horizontalMesh.enabled && !onDrag ? 1 : 0;
	}

	public override bool IsOnAction () {
		return false;
	}

	public override int GetNbState () {
		return 2;
	}
		
	/// <summary>
	/// Entering a trigger is treated the same as staying in it.
	/// </summary>
	public void OnTriggerEnter (Collider collider) {
		OnTriggerStay (collider);
	}

	public void OnTriggerStay (Collider collider) {
		onCollision = true;
	}

}
