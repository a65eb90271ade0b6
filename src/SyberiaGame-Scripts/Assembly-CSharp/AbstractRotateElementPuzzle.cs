/*
 * Turns a puzzle element through a fixed number of angular positions as the cursor is dragged
 * along one screen axis, which can be horizontal, vertical or diagonal. StartDrag records the
 * cursor coordinate and the starting angle. Each DragElement call turns the element by the
 * cursor's offset times rotationSpeedRate, then wraps or clamps the angle and snaps it to a
 * position. LoopDrag plays rate-limited tick sounds, and QuitDrag commits the snapped position,
 * which may be -1 when rotation is left free. The committed position is the element's state, and
 * IsSolved compares it with solvePosition.
 */
using UnityEngine;
using Rewired;

/**
 * 1D puzzle element class, can be dragged and rotate to some discretise positions given at initialization.
 */

public abstract class AbstractRotateElementPuzzle : AbstractPuzzleElement, DragableUI
{
    /// <summary>
    /// Number of discrete positions; position i sits at i * angleStep degrees plus rotationOffset.
    /// </summary>
    public int nbPositions;

    /// <summary>
    /// When set, angles wrap around 360 during a drag; otherwise they are clamped between position
    /// 0 and the last position.
    /// </summary>
    public bool loop;

    /// <summary>
    /// Angle added to every computed angle before it is applied, so position 0 maps to this
    /// rotation.
    /// </summary>
    public float rotationOffset;

    public int initialPosition;

    public int solvePosition;

    /// <summary>
    /// Tolerance angle for snaping.
    /// Negative value -> free rotation.
    /// </summary>
    public float snapAngle;

    /// <summary>
    /// Degrees of rotation per unit of cursor movement along the chosen axis.
    /// </summary>
    public float rotationSpeedRate;

    /// <summary>
    /// Angle offet between two positions.
    /// </summary>
    public int angleStep;

    /// <summary>
    /// vertical chooses the cursor's y over x; diagonal overrides both and uses x + y.
    /// </summary>
    public bool vertical;

    public bool diagonal;

    /// <summary>
    /// When set and a mouse is used, releasing the drag snaps to the nearest position by widening
    /// the snap tolerance to half a step.
    /// </summary>
    public bool forceOnExit;

    /// <summary>
    /// Index of the position the angle last snapped to, or -1 while the element is between
    /// positions.
    /// </summary>
    protected int snapedPosition;

    /// <summary>
    /// Cursor coordinate and offset-free angle captured at drag start; each drag step measures from
    /// them.
    /// </summary>
    private float pos1DIni, rotationIni;
    private int currentDragTarget, prevDragTarget;
    private float playSoundTimeLeft;

    public abstract void RotateElement(float angle);

    public abstract float GetCurrentRotation();

    public void InitDragElement(AbstractPuzzle newPuzzle)
    {
        InitPuzzleElement(newPuzzle);
        ForceInitial();
    }

    public void ForceInitial()
    {
        ForceTarget(initialPosition);
    }

    public void ForceSolve()
    {
        ForceTarget(solvePosition);
    }

    /// <summary>
    /// Wraps the index with modulo, so with four positions an index of 5 gives position 1, which is
    /// rotated to 90 + rotationOffset when angleStep is 90.
    /// </summary>
    public void ForceTarget(int newTarget)
    {
        currentDragTarget = newTarget % nbPositions;
        RotateElement(currentDragTarget * angleStep + rotationOffset);
        snapedPosition = newTarget;
        prevDragTarget = currentDragTarget;
    }

    /// <summary>
    /// Needs both a snapped angle and the committed position to match; a free-rotating element is
    /// never solved.
    /// </summary>
    public bool IsSolved(){
        return snapedPosition >= 0 && currentDragTarget == solvePosition;
    }

    public void StartDrag() {
        // With a non-mouse controller, an element left free is first moved to the position whose
        // index comes from truncating its current angle divided by angleStep, so the drag starts
        // from a valid position.
        if (snapedPosition == -1 && GameController.GetInstance().GetInputsController().GetControllerType() != InputsController.ControllerType.MOUSE )
        {
            ForceTarget((int)((GetCurrentRotation() - rotationOffset) / angleStep));
        }

        pos1DIni = GetCursorPosition1D();
        // Normalises the starting angle into 0 to 360, then clamps it into the range the positions
        // cover; with four positions of 90 degrees that is 0 to 270, so 300 becomes 270.
        rotationIni = GetCurrentRotation() - rotationOffset;
        while (rotationIni < 0) {
            rotationIni += 360;
        }
        rotationIni %= 360;
        rotationIni = Mathf.Clamp(rotationIni, 0, angleStep * (nbPositions - 1));

        DragElement(false);

        PlaySound(0);

        playSoundTimeLeft = 0;

        prevDragTarget = currentDragTarget;
    }

    public void LoopDrag(OverableUI targetUI, ItemReceiver targetItemReceiver) {
        int target = DragElement(false);

        // Limits the tick sound to one every 0.1 seconds when the element sweeps quickly over
        // several positions.
        if (playSoundTimeLeft > 0f) {
            playSoundTimeLeft -= Time.deltaTime;
        }
        if (target != -1 && target != prevDragTarget && playSoundTimeLeft <= 0f) {
            PlaySound(1);
            playSoundTimeLeft = 0.1f;
        }
        prevDragTarget = target;
    }

    public void QuitDrag(OverableUI targetUI, ItemReceiver targetItemReceiver) {
        currentDragTarget = DragElement(forceOnExit);
        prevDragTarget = currentDragTarget;
    }

    /// <summary>
    /// Returns the snapped position index or -1.
    /// </summary>
    private int DragElement(bool forcePosition) {
        float pos1D = GetCursorPosition1D();
        // Moving the cursor in the positive direction of the axis lowers the angle; with a rate of
        // 0.5, moving 100 units turns the element back by 50 degrees.
        float currentAngle = rotationIni + (pos1DIni - pos1D) * rotationSpeedRate;
        
        if (loop) {
            while (currentAngle < 0) {
                currentAngle += 360;
            }
            currentAngle %= 360;
        } else {
            currentAngle = Mathf.Clamp(currentAngle, 0, angleStep * (nbPositions - 1));
        }

        float snap;
        if (forcePosition && GameController.GetInstance().GetInputsController().GetControllerType() == InputsController.ControllerType.MOUSE){
            snap = angleStep * 0.5f;
        } else {
            snap = snapAngle;
        }

        // Snaps when the angle lies within snap degrees of a position on either side. With
        // angleStep 90 and snap 10, an angle of 85 snaps up to position 1 at 90, and with loop and
        // four positions 355 snaps to (3 + 1) % 4 = 0. A negative snap matches neither test, so
        // the element rotates freely and reports -1.
        if (currentAngle % angleStep <= snap) {
            snapedPosition = (int) (currentAngle / angleStep);
            currentAngle = snapedPosition * angleStep;
        } else if (currentAngle % angleStep >= angleStep - snap) {
            snapedPosition = ((int) (currentAngle / angleStep) + 1) % nbPositions;
            currentAngle = snapedPosition * angleStep;
        } else {
            snapedPosition = -1;
        }
        RotateElement(currentAngle + rotationOffset);

        return snapedPosition;
    }

    /// <summary>
    /// Collapses the cursor position to the single coordinate that drives rotation.
    /// </summary>
    private float GetCursorPosition1D() {
        Vector3 pos = GameController.GetInstance().GetInputsController().GetCursorPosition();
        if (diagonal) {
            return pos.x + pos.y;
        } else {
            return vertical ? pos.y : pos.x;
        }
    }

    public int GetCurrentDragTarget() {
        return currentDragTarget;
    }

    /// <summary>
    /// While the element is between positions, falls back to the last committed position, so
    /// callers always get a real index.
    /// </summary>
    public int GetInProgressDragTarget() {
        return prevDragTarget == -1 ? currentDragTarget : prevDragTarget;
    }

    public override int GetState()
    {
        return currentDragTarget;
    }

    public override bool IsOnAction()
    {
        return false;
    }

    public override int GetNbState()
    {
        return nbPositions;
    }

    public AbstractDragBrowser GetOnDragBrowser() {
        // The step distance is angleStep / rotationSpeedRate cursor units, negated because the
        // angle falls as the cursor rises; for example 90 / 0.5 gives -180. The last index is -1
        // for looping elements and nbPositions - 1 otherwise.
        return new PuzzleRotateElementBrowser(vertical, diagonal, this, currentDragTarget, -angleStep / rotationSpeedRate, loop ? -1 : nbPositions - 1, GetInstanceID());
    }

    public Transform GetTransform() {
        return this.transform;
    }
}
