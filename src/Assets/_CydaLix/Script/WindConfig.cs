/*
 * Asset holding wind speed and force curves, their rates and a loop time.
 */
using UnityEngine;
public class WindConfig : ScriptableObject
{

    public AnimationCurve windSpeedCurve;
    public float windSpeedRate;
    public AnimationCurve windForceCurve;
    public float windForceRate;
    public float loopTime;

}
