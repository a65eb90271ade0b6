using UnityEngine;

/// <summary>
/// Zone for cameras
/// </summary> 
public class ZoneCamera : MonoBehaviour, AbstractZoneCamera
{
    #region variables
    /// <summary>
    /// Camera position, local world position
    /// </summary>
    public Vector3 cameraPosition;

    /// <summary>
    /// Camera rotation
    /// </summary>
    public Vector3 cameraRotation;
    
    /// <summary>
    /// Camera fov
    /// </summary>
    public float cameraFov;
    
    /// <summary>
    /// Shadow distance in meter
    /// </summary>
    public float shadowDistance;

    /// <summary>
    /// Animation trigger when the zoneCam is triggered
    /// </summary>
    public string animationTrigger;

    /// <summary>
    /// Tell if the player is hidden or not inside this zoneCamera
    /// </summary>
    public bool hidePlayer;

    /// <summary>
    /// Tell if the player is pause or not
    /// </summary>
    public bool pausePlayer;

    /// <summary>
    /// Disable cursor or not for this zoneCamera
    /// </summary>
    public bool disableCursor;

    /// <summary>
    /// If true, prevent player from running
    /// </summary>
    public bool forcePlayerWalk;

    /// <summary>
    /// If true, prevent player from stopping
    /// </summary>
    public bool forcePlayerRun;

    /// <summary>
    /// Specific transform to deal the sound position
    /// </summary>
    public Transform specificSoundPosition;

    /// <summary>
    /// Tell for which axis we want to detect if we are on camZone
    /// </summary>
    public ZoneCameraDetectionAxis axis;

    /// <summary>
    /// On the X axis, are we on the negative or the positive part ?
    /// </summary>
    public ZoneCameraDetectionWay xAxisWay;

    /// <summary>
    /// On the Z axis, are we on the negative or the positive part ?
    /// </summary>
    public ZoneCameraDetectionWay zAxisWay;

    /// <summary>
    /// If true, the camera will ignore any other camera colliding with the player's collider, and use this zoom
    /// </summary>
    public bool forcedCamera = false;

    /// <summary>
    /// Disable the hatching effect if it is on ?
    /// </summary>
    public bool disableHatchingEffect;

    /// <summary>
    /// The camera lerp
    /// </summary>
    public float cameraLerp = 0f;

    /// <summary>
    /// Do we also need to check the Y axis ?
    /// </summary>
    public bool checkYAxis = false;

    public bool[] displayMeshes = null;

    #region private
    //Current place
    private Place place;

    //The attached box collider
    private BoxCollider boxCollider;
    //Transform of the box collider
    private Vector3 center;
    //Left collider border
    private Vector3 leftBorder;
    //Right collider border
    private Vector3 rightBorder;
    //Top collider border
    private Vector3 topBorder;
    //Down collider border
    private Vector3 downBorder;
    //Forward collider border
    private Vector3 forwardBorder;
    //Back collider border
    private Vector3 backBorder;

    //distance from player position to edge of camera zone trigger.
    //Set in the LateLoop
    private float borderDist;
    #endregion
    #endregion

    #region Init
    /// <summary>
    /// Init things
    /// </summary>
    public void Init()
    {
        // Uses the first BoxCollider found in children. Without one the borders stay at zero and
        // HasCollider is false. Callers check HasCollider before IsTriggered or ComputeBorderDist,
        // which use boxCollider.
        this.boxCollider = GetComponentInChildren<BoxCollider>();

        //If there is a box collider, memorize collide area
        if (boxCollider != null)
        {
            //WARNING, THESE VALUES ARE LOCAL TO THE BOXCOLLIDER'S TRANSFORM
            Vector3 scale = Utils.ComputeScale(boxCollider.transform);
            // World-space center, built from the local center scaled along the collider's axes.
            // Border points are computed once here, but the axis directions used later are read
            // live from the transform.
            center = boxCollider.transform.position                                         //Origin
                    + boxCollider.transform.right * boxCollider.center.x * scale.x          //Add X axis coordinate
                    + boxCollider.transform.up * boxCollider.center.y * scale.y             //Add Y axis coordinate
                    + boxCollider.transform.forward * boxCollider.center.z * scale.z;       //Add Z axis coordinate

            //Note: we're using transform.right instead of Vector3.right, cause what we're using are local axis
            leftBorder = center - boxCollider.transform.right * boxCollider.size.x * scale.x * 0.5f;
            // Each border is half the scaled size away from the center along a local axis.
            rightBorder = center + boxCollider.transform.right * boxCollider.size.x * scale.x * 0.5f;
            topBorder = center + boxCollider.transform.up * boxCollider.size.y * scale.y * 0.5f;
            downBorder = center - boxCollider.transform.up * boxCollider.size.y * scale.y * 0.5f;
            forwardBorder = center + boxCollider.transform.forward * boxCollider.size.z * scale.z * 0.5f;
            backBorder = center - boxCollider.transform.forward * boxCollider.size.z * scale.z * 0.5f;

            this.borderDist = 0f;
        }

        // The place is taken from the parent hierarchy.
        this.place = GetComponentInParent<Place>();
    }
    #endregion

    #region Methods

    /// <summary>
    /// Automatically called after a cutout
    /// </summary>
    public void AfterCutout()
    {
        
    }

    /// <summary>
    /// Get the place the camera is at
    /// </summary>
    /// <returns>the place the camera is at</returns>
    public Place GetPlace()
    {
        return this.place;
    }

    /// <summary>
    /// Get the position of the camera
    /// </summary>
    /// <returns>the position of the camera</returns>
    public Vector3 GetCameraPosition()
    {
        return this.cameraPosition;
    }

    /// <summary>
    /// Get the rotation of the camera
    /// </summary>
    /// <returns>the rotation of the camera</returns>
    public Quaternion GetCameraRotation()
    {
        return Quaternion.Euler(this.cameraRotation);
    }

    /// <summary>
    /// Get the rotation of the camera
    /// </summary>
    /// <returns>the rotation of the camera</returns>
    public Vector3 GetEulerCameraRotation()
    {
        return this.cameraRotation;
    }

    /// <summary>
    /// Get the distance of the shadow quality
    /// </summary>
    /// <returns>the shadow quality distance</returns>
    public float GetShadowDistance()
    {
        return this.shadowDistance;
    }

    /// <summary>
    /// Get the camera fov
    /// </summary>
    /// <returns>the camera fov</returns>
    public float GetCameraFov()
    {
        return this.cameraFov;
    }

    /// <summary>
    /// Is the playerPosition on the zone Camera
    /// </summary>
    /// <param name="playerPosition">Player position</param>
    /// <returns>True if on this zone Camera</returns>
    public bool IsTriggered(Vector3 playerPosition)
    {
        if (checkYAxis)
        {
            // Compares only world y against the top and bottom border points, so it assumes the
            // box's up axis matches world up.
            if (playerPosition.y < this.downBorder.y || playerPosition.y > this.topBorder.y)
            {
                return false;
            }
        }

        // Inside means a strictly positive distance to all four side faces, so a point exactly on
        // a face counts as outside.
        float minX = Mathf.Min(GetProjDist(playerPosition, leftBorder, -boxCollider.transform.right),
                                GetProjDist(playerPosition, rightBorder, boxCollider.transform.right));
        float minZ = Mathf.Min(GetProjDist(playerPosition, forwardBorder, boxCollider.transform.forward),
                                GetProjDist(playerPosition, backBorder, -boxCollider.transform.forward));
        return Mathf.Min(minX, minZ) > 0f;
    }

    /// <summary>
    /// Get the projected distance between the border and the player position according to a selected axis
    /// </summary>
    /// <param name="playerPosition">Player position</param>
    /// <param name="border">Corner position</param>
    /// <param name="dir">Axis axis</param>
    /// <returns>the projected distance between the border and the player position according to a selected axis</returns>
    private float GetProjDist(Vector3 playerPosition, Vector3 border, Vector3 dir)
    {
        Vector3 playerToBorder = border - playerPosition;
        // Past this face means 0. Otherwise the distance is the projection onto the face normal.
        // For a box half-width of 2 and a player 0.5 right of center, the right face gives 1.5 and
        // the left gives 2.5.
        if (Utils.Angle2D(playerToBorder, dir) > 90f)
        {
            return 0f;
        }
        else
        {
            return Vector3.Project(playerToBorder, dir).magnitude;
        }
    }

    /// <summary>
    /// Get the center of box collider
    /// </summary>
    /// <returns>the center</returns>
    public Vector3 GetCenter()
    {
        return center;
    }

    /// <summary>
    /// Get the trigger for the zoneCamera
    /// </summary>
    /// <returns>the trigger</returns>
    public string GetAnimationTrigger()
    {
        return this.animationTrigger;
    }

    /// <summary>
    /// Tell if the player is hidden or not for this camera
    /// </summary>
    /// <returns>true if the player is hidden</returns>
    public bool IsHidePlayer()
    {
        return this.hidePlayer;
    }

    /// <summary>
    /// Tells if the player is paused during this camera's animation
    /// </summary>
    /// <returns>true if the player is paused</returns>
    public bool IsPausePlayer()
    {
        return this.pausePlayer;
    }

    /// <summary> 
    /// Tell if the cursor must be disabled or not for this camera
    /// </summary>
    /// <returns>True if cursor must be disbled </returns>
    public bool IsDisableCursor()
    {
        return this.disableCursor;
    }

    /// <summary>
    /// Gives the specific position to set the sound on
    /// </summary>
    /// <returns> the specific position</returns>
    public Transform GetSpecificSoundPosition()
    {
        return this.specificSoundPosition;
    }

    /// <summary>
    /// Tells if camera is the same one
    /// </summary>
    /// <param name="otherCamZone"></param>
    /// <returns></returns>
    public bool IsSameCamZone(AbstractZoneCamera otherCamZone)
    {
        // A player camera matches against its currently active zones, so the check is delegated to
        // it.
        if (otherCamZone.IsPlayerCamera())
        {
            return otherCamZone.IsSameCamZone(this);
        }
        else
        {
            return GetCamZoneId() == otherCamZone.GetCamZoneId();
        }
    }

    /// <summary>
    /// Gets the current camera zone Id
    /// </summary>
    /// <returns>current camera zone Id</returns>
    public int GetCamZoneId()
    {
        // Instance ids are unique per object while running, not stable between sessions.
        return GetInstanceID();
    }

    /// <summary>
    /// Get the distance from player position to the edges of camera zone trigger based on the defined axis settings
    /// </summary>
    /// <param name="playerPosition">player position</param>
    public void ComputeBorderDist(Vector3 playerPosition)
    {
        switch (this.axis)
        {
            case ZoneCameraDetectionAxis.X:
                this.borderDist = GetBorderX(playerPosition);
                break;
            
            case ZoneCameraDetectionAxis.Z:
                this.borderDist = GetBorderZ(playerPosition);
                break;

            default:
                // BOTH takes the nearer of the X and Z distances; X or Z alone make blending
                // depend on one axis only.
                this.borderDist = Mathf.Min(GetBorderX(playerPosition), GetBorderZ(playerPosition));
                break;
        }
    }

    /// <summary>
    /// Get the border distance on the X axis
    /// </summary>
    /// <param name="playerPosition">Player position</param>
    /// <returns>the border distance on the X axis</returns>
    private float GetBorderX(Vector3 playerPosition)
    {
        switch (this.xAxisWay)
        {
            case ZoneCameraDetectionWay.POSITIVE:
                // POSITIVE and NEGATIVE measure toward one face only, so blending ignores the
                // opposite side.
                return GetProjDist(playerPosition, rightBorder, boxCollider.transform.right);
                
            case ZoneCameraDetectionWay.NEGATIVE:
                return GetProjDist(playerPosition, leftBorder, -boxCollider.transform.right);

            default:
                return Mathf.Min(GetProjDist(playerPosition, leftBorder, -boxCollider.transform.right),
                                GetProjDist(playerPosition, rightBorder, boxCollider.transform.right));
        }
    }

    /// <summary>
    /// Get the border distance on the Z axis
    /// </summary>
    /// <param name="playerPosition">Player position</param>
    /// <returns>the border distance on the Z axis</returns>
    private float GetBorderZ(Vector3 playerPosition)
    {
        switch (this.zAxisWay)
        {
            case ZoneCameraDetectionWay.POSITIVE:
                return GetProjDist(playerPosition, forwardBorder, boxCollider.transform.forward);

            case ZoneCameraDetectionWay.NEGATIVE:
                return GetProjDist(playerPosition, backBorder, -boxCollider.transform.forward);

            default:
                return Mathf.Min(GetProjDist(playerPosition, forwardBorder, boxCollider.transform.forward),
                                GetProjDist(playerPosition, backBorder, -boxCollider.transform.forward));
        }
    }

    /// <summary>
    /// Tell if the camZone has a collider or not
    /// </summary>
    /// <returns>True if the camZone has a collider</returns>
    public bool HasCollider()
    {
        // An inactive collider object counts as no collider, which takes the zone out of
        // detection.
        return this.boxCollider != null && this.boxCollider.gameObject.activeSelf;
    }

    /// <summary>
    /// Tell if the camera is a player camera
    /// </summary>
    /// <returns>True if the camera is a player camera</returns>
    public bool IsPlayerCamera()
    {
        return false;
    }

    /// <summary>
    /// Disable hatching effect ?
    /// </summary>
    /// <returns>Changed</returns>
    public bool DisableHatchingEffect()
    {
        return disableHatchingEffect;
    }

    /// <summary>
    /// Get the border distance from the player position
    /// </summary>
    /// <returns>border dist</returns>
    public float GetBorderDist()
    {
        return borderDist;
    }

    //If true, prevent player from running
    public bool ForcePlayerWalk()
    {
        return forcePlayerWalk;
    }

    //If true, prevent player from stopping
    public bool ForcePlayerRun()
    {
        return forcePlayerRun;
    }
    #endregion

    /// <summary>
    /// Define the different axis we can apply detection
    /// </summary>
    public enum ZoneCameraDetectionAxis { BOTH, X, Z };

    /// <summary>
    /// Define the different possible ways
    /// </summary>
    public enum ZoneCameraDetectionWay { BOTH, POSITIVE, NEGATIVE };
}
