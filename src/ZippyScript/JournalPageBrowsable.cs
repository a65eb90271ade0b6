/*
 * OverableUI that also reports a Vector3 center point.
 */
using UnityEngine;

public interface JournalPageBrowsable : OverableUI
{
    Vector3 GetCenter();
}
