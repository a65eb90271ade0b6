/*
 * Contract for dragging through a pad browser: StartDrag and LoopDrag, TryQuitDrag with four flags
 * or ForceQuit to leave, and cursor and selection queries.
 */
using UnityEngine;

public interface AbstractDragBrowser
{
    void StartDrag();
    void LoopDrag();
    bool TryQuitDrag(bool onAction, bool keepAction, bool onCancel, bool onShortCut);
    void ForceQuit();
    bool AllowShortcut();
    void UpdateSelectedInteractive(ref AbstractPadInteractive selected, PadStick padStick, Camera mainCamera, bool isCursorOff);
    Vector3 GetCursorPosition();
    Vector3 MoveDirection(Vector3 center);
}
