/*
 * Moves a puzzle element between a fixed list of world-space positions by following the cursor's
 * vertical screen coordinate while it is dragged. StartDrag projects every target to a screen y,
 * LoopDrag moves the element each frame, and QuitDrag commits the reached target. DragElement does
 * the movement: it snaps to a target or, when snapping is on, slides the element between the first
 * and last targets. The committed target is the element's state, and it is copied into an optional
 * interactive so it can be restored later. Subclasses decide how the element is moved in
 * MoveElement.
 */
using UnityEngine;
using Rewired;

/**
 * 1D puzzle element class, can be dragged to some discretise positions given at initialization.
 */

public abstract class AbstractDragElementPuzzle : AbstractPuzzleElement, DragableUI
{
    /// <summary>
    /// World positions the element can rest at; the index into this array is the element's state,
    /// so GetNbState is its length.
    /// </summary>
    public Transform[] targets;

    public int initialDragTarget;

    /// <summary>
    /// Screen-space snapping distance in pixels along y; a negative value makes the element jump
    /// between targets only, never resting between them.
    /// </summary>
    public float targetSnap;

    /// <summary>
    /// Optional interactive that receives the committed target through ForceState, so the position
    /// can be read back on resume.
    /// </summary>
    public AbstractInteractive saveButtonState;

    /// <summary>
    /// Screen y of each target, filled by ComputeTargets1D; DragElement reads it, so it must be
    /// computed before any drag step.
    /// </summary>
    private float[] targets1D;

    /// <summary>
    /// currentDragTarget is the committed target; prevDragTarget is the last value DragElement
    /// returned and is used to detect changes for sound and as the reference in jump-only mode.
    /// </summary>
    private int currentDragTarget, prevDragTarget;

    public abstract void MoveElement(Vector3 targetPosition);

    /// <summary>
    /// Links the element to its puzzle, then places it on initialDragTarget.
    /// </summary>
    public void InitDragElement(AbstractPuzzle newPuzzle) {
        InitPuzzleElement(newPuzzle);

        ForceTarget(initialDragTarget);
    }

    /// <summary>
    /// Clamps the index into the targets range, so an initial value of 7 with four targets lands on
    /// index 3.
    /// </summary>
    public void ForceTarget(int newTarget) {
        currentDragTarget = Mathf.Clamp(newTarget, 0, targets.Length - 1);
        prevDragTarget = currentDragTarget;
        MoveElement(targets[currentDragTarget].position);

        if (saveButtonState != null) {
            saveButtonState.ForceState(GetState(), false);
        }
    }

    /// <summary>
    /// Projects the targets first because the camera may have moved since the last drag; the
    /// element is then moved to the cursor immediately so it does not lag one frame.
    /// </summary>
    public void StartDrag() {
        ComputeTargets1D(); 

        DragElement();

        PlaySound(0);

        prevDragTarget = currentDragTarget;
    }

    /// <summary>
    /// Only the y component of the screen projection is kept, which makes the drag one-dimensional
    /// along the screen's vertical axis.
    /// </summary>
    private void ComputeTargets1D() {
        Camera camera = GameController.GetInstance().GetCameraController().GetCamera();
        targets1D = new float[targets.Length];
        for (int i = 0; i < targets.Length; i++) {
            targets1D[i] = camera.WorldToScreenPoint(targets[i].position).y;
        }
    }

    /// <summary>
    /// Plays the tick sound when the element reaches a snap target different from the previous
    /// frame's; -1 (between targets) is stored too, so returning to the same target after sliding
    /// ticks again.
    /// </summary>
    public void LoopDrag(OverableUI targetUI, ItemReceiver targetItemReceiver) {
        int target = DragElement();
        if (target != -1 && target != prevDragTarget) {
            PlaySound(1);
        }
        prevDragTarget = target;
    }

    /// <summary>
    /// Commits whatever DragElement returns on release and mirrors it into saveButtonState.
    /// </summary>
    public void QuitDrag(OverableUI targetUI, ItemReceiver targetItemReceiver) {
        currentDragTarget = DragElement();
        prevDragTarget = currentDragTarget;

        if (saveButtonState != null) {
            saveButtonState.ForceState(GetState(), false);
        }
    }

    /// <summary>
    /// Returns the index of the target the element was moved to, or -1 when it was left between
    /// targets.
    /// </summary>
    private int DragElement() {
        float cursorPos1D = GameController.GetInstance().GetInputsController().GetCursorPosition().y;
        float currentPos1D;

        // Jump-only mode: scans targets in array order and moves to the first whose screen y is
        // nearer to the cursor than the previous target's; otherwise the element stays on the
        // previous target.
        if (targetSnap < 0) {
            float dist = Mathf.Abs(targets1D[prevDragTarget] - cursorPos1D);
            for (int i = 0; i < targets.Length; i++) {
                if (Mathf.Abs(targets1D[i] - cursorPos1D) < dist) {
                    MoveElement(targets[i].position);
                    return i;
                }
            }
            return prevDragTarget;
        } else {
            for (int i = 0; i < targets.Length; i++) {
                if (Mathf.Abs(targets1D[i] - cursorPos1D) <= targetSnap) {
                    MoveElement(targets[i].position);
                    return i;
                }
            }

            // Normalises the cursor between the first and last target's screen y; with targets1D
            // of 100 and 300 and a cursor at 150 this gives 0.25, while 60 or 400 clamp to the end
            // targets.
            currentPos1D = (cursorPos1D - targets1D[0]) / (targets1D[targets1D.Length - 1] - targets1D[0]);
            if (currentPos1D <= 0) {
                MoveElement(targets[0].position);
                return 0;
            }
            if (currentPos1D >= 1) {
                MoveElement(targets[targets.Length - 1].position);
                return targets.Length - 1;
            }
            // Between targets the element is placed by linear interpolation of the first and last
            // world positions, and -1 reports that no target is reached.
            MoveElement(Vector3.Lerp(targets[0].position, targets[targets.Length - 1].position, currentPos1D));
            return -1;
        }
    }

    public int GetCurrentDragTarget() {
        return currentDragTarget;
    }

    public override int GetState() {
        return currentDragTarget;
    }

    public override bool IsOnAction() {
        return false;
    }

    public override int GetNbState() {
        return targets.Length;
    }

    /// <summary>
    /// Refreshes the screen projections before handing them to the drag browser with the committed
    /// target.
    /// </summary>
    public AbstractDragBrowser GetOnDragBrowser() {
        ComputeTargets1D();
        return new PuzzleDragElementBrowser(true, this, currentDragTarget, targets1D, GetInstanceID());
    }

    public Transform GetTransform() {
        return this.transform;
    }
}
