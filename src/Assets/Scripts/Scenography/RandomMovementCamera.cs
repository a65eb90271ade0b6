using System;
using UnityEngine;

/// <summary>
/// Class to handle the standard sickness movement system
/// </summary>
[Serializable]
public class RandomMovementCamera
{
    #region variables
    /// <summary>
    /// The curve to use to make transitions between camera moves
    /// Warning: needs to start at 0 and end at 1 
    /// </summary>
    public AnimationCurve smoothCurve;

    /// <summary>
    /// The maximum position offset relatively to the original camera position
    /// </summary>
    public Vector3 randomPositionOffsetMax;

    /// <summary>
    /// The maximum rotation offset relatively to the original camera rotation
    /// </summary>
    public Vector3 randomRotationOffsetMax;

    /// <summary>
    /// The minimum time between two random positions
    /// </summary>
    public float timeMinBetweenPositions;

    /// <summary>
    /// The maximum time between two random positions
    /// </summary>
    public float timeMaxBetweenPositions;

    /// <summary>
    /// The current delay to the next movement
    /// </summary>
    private float timeBetweenNextPosition;

    /// <summary>
    /// Invert of the current movement duration, save 1 div per frame
    /// </summary>
    private float timeRate;

    /// <summary>
    /// The previous target position (used for the smooth transition)
    /// </summary>
    private Vector3 previousTargetPosition;

    /// <summary>
    /// The previous target rotation (used for the smooth transition)
    /// </summary>
    private Quaternion previousTargetRotation;

    /// <summary>
    /// Current target position (used for the smooth transition)
    /// </summary>
    private Vector3 targetPosition;

    /// <summary>
    /// Current target rotation (used for the smooth transition)
    /// </summary>
    private Quaternion targetRotation;
    #endregion

    /// <summary>
    /// Initialize the definition
    /// </summary>
    /// <param name="zoneCamera">The zoneCamera on which this is applied</param>
    public void Init(ZoneCamera zoneCamera)
    {
        timeBetweenNextPosition = 0f;
        // With no delay left and a rate of 1, the first Loop picks a new target at once.
        timeRate = 1f;
        targetPosition = zoneCamera.GetCameraPosition();
        previousTargetPosition = this.targetPosition;
        targetRotation = zoneCamera.GetCameraRotation();
        previousTargetRotation = targetRotation;
    }

    /// <summary>
    /// Called at each frame
    /// </summary>
    /// <param name="zoneCamera">The zoneCamera on which this is applied</param>
    /// <param name="cameraTransform">The camera transform</param>
    public void Loop(ZoneCamera zoneCamera, Transform cameraTransform)
    {
        //Decrease the delay to the next movement
        timeBetweenNextPosition -= Time.deltaTime;

        //If it's time to change the movement
        if (timeBetweenNextPosition <= 0f)
        {
            //Initialize the time before the next movement
            timeBetweenNextPosition = UnityEngine.Random.Range(timeMinBetweenPositions, timeMaxBetweenPositions);
            // timeMinBetweenPositions should be above zero: a drawn duration of 0 makes this rate
            // infinite.
            timeRate = 1f / timeBetweenNextPosition;

            // Each move starts from the camera's actual pose, not the last target, so changing
            // targets doesn't jump.
            previousTargetPosition = cameraTransform.position;
            //Generate the new target position
            targetPosition = zoneCamera.GetCameraPosition() + new Vector3(
                UnityEngine.Random.Range(-randomPositionOffsetMax.x, randomPositionOffsetMax.x),
                UnityEngine.Random.Range(-randomPositionOffsetMax.y, randomPositionOffsetMax.y),
                UnityEngine.Random.Range(-randomPositionOffsetMax.z, randomPositionOffsetMax.z)
                );

            previousTargetRotation = cameraTransform.rotation;
            //Generate the new target rotation
            targetRotation = Quaternion.Euler(zoneCamera.GetCameraRotation().eulerAngles + new Vector3(
                UnityEngine.Random.Range(-randomRotationOffsetMax.x, randomRotationOffsetMax.x),
                UnityEngine.Random.Range(-randomRotationOffsetMax.y, randomRotationOffsetMax.y),
                UnityEngine.Random.Range(-randomRotationOffsetMax.z, randomRotationOffsetMax.z)
                )); 
        }

        //Apply a lerp with the smooth curve
        float smoothRatio = smoothCurve.Evaluate(1f - timeBetweenNextPosition * timeRate);
        cameraTransform.position = Vector3.Lerp(previousTargetPosition, targetPosition, smoothRatio);
        cameraTransform.rotation = Quaternion.Lerp(previousTargetRotation, targetRotation, smoothRatio);
    }
}
