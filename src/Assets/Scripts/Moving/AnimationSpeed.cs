/*
 * Turns a value into a speed: over minValue..maxValue the normalized value samples the curve,
 * scaled by rate, while equal bounds pass the value through. The result is never below 0.5.
 */
using UnityEngine;

[System.Serializable]
public class AnimationSpeed
{
    public float minValue;
    public float maxValue;
    public float rate;
    public AnimationCurve curve;

    public float ComputeSpeed(float value)
    {
        float delta = maxValue - minValue;
        float speed;

        if (delta == 0f)
        {
            speed = value;
        }
        else
        {
            speed = curve.Evaluate(Mathf.Clamp01((value - minValue) / delta)) * rate;
        }

        return Mathf.Max(speed, 0.5f);
    }
}
