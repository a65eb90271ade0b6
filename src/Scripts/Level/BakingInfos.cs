/*
 * Per-object baking settings: shadow casting and mesh display, each left automatic or forced on or
 * off.
 */
using UnityEngine;

public class BakingInfos : MonoBehaviour
{
    public enum BakingState
    {
        AUTO,
        FORCE_ON,
        FORCE_OFF
    }

    public BakingState shadowCaster;
    public BakingState displayMesh;
}
