/*
 * Extends OverableUI with a Vector3 screen position and a callback for pad entry.
 */
using UnityEngine;

public interface ScreenPositionUI : OverableUI
{
    Vector3 GetPosition();
    void OnPadEnter();
}
