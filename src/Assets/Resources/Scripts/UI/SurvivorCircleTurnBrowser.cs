/*
 * Drives a rune drag from a gamepad. A virtual cursor starts on the rune and is pushed by the
 * stick, then kept on a circle around the ring's center at the cursor's starting distance. The
 * rune's LoopDrag turns the ring each frame. The drag ends when the action is no longer held.
 */
using UnityEngine;

public class SurvivorCircleTurnBrowser : AbstractDragBrowser
{
    private SurvivorCircleRuneUI dragableUI;
    private Vector2 centerPosition;
    private Vector2 cursorPosition;

    private float initialDist;

    private float speedRate;
    
    public SurvivorCircleTurnBrowser(SurvivorCircleUI center, SurvivorCircleRuneUI newDragableUI, float newSpeedRate)
    {
        this.dragableUI = newDragableUI;
        this.speedRate = newSpeedRate;
        this.centerPosition = GameController.GetInstance().GetCameraController().GetCamera().WorldToScreenPoint(center.transform.position);
        this.cursorPosition = this.dragableUI.GetPosition();

        
        this.initialDist = Vector2.Distance(this.centerPosition, this.cursorPosition);
    }
    
    public void QuitBrowser()
    {
    }
    
    public void ForceQuit()
    {
        this.dragableUI.QuitDrag(null, null);
    }
    
    public Vector3 GetCursorPosition()
    {
        return this.cursorPosition;
    }
    
    public Vector3 MoveDirection(Vector3 center)
    {
        return Vector3.zero;
    }
    
    public void StartDrag()
    {
        this.dragableUI.StartDrag();
    }
    
    public void LoopDrag()
    {
        this.cursorPosition += GameController.GetInstance().GetInputsController().GetStickDirection() * this.speedRate;
        // Projecting back onto the starting radius keeps the motion a pure rotation. Example: with
        // center (500,500), start (600,500) and radius 100, the stick up times speed 10 gives
        // (600,510), projected to about (599.5,509.95).
        this.cursorPosition = this.centerPosition + (this.cursorPosition - this.centerPosition).normalized * this.initialDist;

        this.dragableUI.LoopDrag(null, null);
    }
    
    public bool TryQuitDrag(bool onAction, bool keepAction, bool onCancel, bool onShortCut)
    {
        // Returning true ends the drag as soon as the action is released.
        if (!keepAction)
        {
            this.dragableUI.QuitDrag(null, null);
            return true;
        }
        return false;
    }
    
    public void UpdateSelectedInteractive(ref AbstractPadInteractive selected, PadStick padStick, Camera mainCamera, bool isCursorOff)
    {
    }
    
    public bool AllowShortcut()
    {
        return true;
    }
}
