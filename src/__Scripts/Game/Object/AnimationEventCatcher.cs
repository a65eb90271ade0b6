/*
 * Offers FootStep and StopAction methods whose bodies do nothing.
 */
using UnityEngine;

public class AnimationEventCatcher : MonoBehaviour
{
    public void FootStep()
    {
    }

    public void StopAction()
    {
    }
}
