/*
 * Contract for a pad-targetable object extending OverableInteractive with cursor, proximity, spot,
 * radar and follow-up queries.
 */
using UnityEngine;

public interface AbstractPadInteractive : OverableInteractive
{
    InteractiveCursorType GetCursorType();
    Vector3 GetCursorWorldPosition();
    Vector3 GetCursorScreenPosition(Camera camera);
    Transform GetLookTransform();
    /// <summary>
    /// Besides its float result, reports an integer priority through the out parameter.
    /// </summary>
    float GetInteractionOffset(Vector3 playerPosition, Vector3 playerDirection, out int priority, bool isPrevious, bool onCover);
    bool IsNear(Vector3 playerPosition, Vector3 playerDirection);
    AbstractSpot GetNewSpot(HumanoidMove humanoid);
    OverableUI TryEnterUI(bool onSelect);
    PNJ GetFollowable();
    ItemReceiver GetItemReceiver();
    bool CanBeUsedByPlayer();
    bool IsActivate();
    bool DisplayCursor();
    bool InRadar();
    bool IsRadarNew();
    bool SkipSeenTest();
}
