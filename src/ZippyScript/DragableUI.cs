/*
 * Contract for a draggable UI element whose loop and quit calls receive the target UI and item
 * receiver.
 */
using UnityEngine;

public interface DragableUI
{
    Transform GetTransform();
    void StartDrag();
    void LoopDrag(OverableUI targetUI, ItemReceiver targetItemReceiver);
    void QuitDrag(OverableUI targetUI, ItemReceiver targetItemReceiver);
    AbstractDragBrowser GetOnDragBrowser();
}
