using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// The player camera
/// </summary>
public class PlayerCamera : AbstractPlayerCamera, AbstractZoneCamera
{
    #region variables
    //Some default values
    private const float defaultCameraLerp = 0.3f;
    /// <summary>
    /// Distance pulled off a zone border along the hit normal. It is capped by the 2D distance to
    /// the player, so the target never goes past the player.
    /// </summary>
    private const float defaultCameraExitOffset = 0.01f;

    //The current place
    private Place place;
    //Current camera param
    private List<ZoneCamera> currentCams;
    //List of camera baked on cam changes
    private List<ZoneCamera> bakedCams;
    //The cams of the last frame
    private ZoneCamera[] previousCams;
    /// <summary>
    /// Current blended camera state: position, euler rotation, shadow distance and fov. The getters
    /// return it, and the zone weights blend toward it.
    /// </summary>
    private Vector3 currentPosition;
    private Vector3 currentRotation;
    private float currentShadowDistance;
    private float currentCameraFov;
    //If a cam is forced, set it here. 
    private ZoneCamera forcedCamZone;

    //The camera lerp
    private float cameraLerp;
    //Player position velocity, for smoothdamping
    private Vector3 playerPositionVelocity;
    //The current speed of the camera;
    private float cameraSpeed;
    #endregion

    /// <summary>
    /// Initialize the camera, put it on its zoneCamera position
    /// </summary>
    /// <param name="startZone"></param>
    public void Init(ZoneCamera startZone)
    {
        // OnChangePlace allocates currentCams and bakedCams, so LateLoop must not run before Init.
        this.OnChangePlace(startZone);
    }

    /// <summary>
    /// Called to move the camera along with the player
    /// </summary>
    /// <param name="forcePosition">True if we need to force the camera to stick to its position</param>
    public void LateLoop(Place currentPlace, bool forcePosition)
    {
        GameController gameController = GameController.GetInstance();
        CameraController cameraController = gameController.GetCameraController();

        PlayerController player = gameController.GetPlayerController();
        // The trigger is unparented so it can lag behind the player. Velocity and speed are reset
        // so the smoothing starts from rest.
        if (player != null && (player.collisionTrigger.parent != null | forcePosition))
        {
            player.collisionTrigger.SetParent(null);
            player.collisionTrigger.transform.position = player.transform.position;

            playerPositionVelocity = Vector3.zero;
            cameraSpeed = 0f;
        }

        //We're in an animation
        if (cameraController.IsOnAnimation())
        {
            //Try to position camera
            Transform objective = cameraController.transform;
            this.currentPosition = objective.position;
            this.currentRotation = objective.rotation.eulerAngles;

            // Euler angles come back in [0, 360). They are remapped to (-180, 180] so blending
            // toward zone rotations near zero takes the short way; for example 350 becomes -10.
            this.currentRotation = new Vector3(this.currentRotation.x > 180 ? this.currentRotation.x - 360 : this.currentRotation.x,
                                        this.currentRotation.y > 180 ? this.currentRotation.y - 360 : this.currentRotation.y,
                                        this.currentRotation.z > 180 ? this.currentRotation.z - 360 : this.currentRotation.z);

            // Capture the animated camera's values, so blending after the animation starts from
            // where it left off.
            this.currentShadowDistance = QualitySettings.shadowDistance;
            this.currentCameraFov = cameraController.GetCamera().fieldOfView;

            if (player != null)
            {
                //Don't forget to move player before the animation
                player.collisionTrigger.transform.position = player.GetHumanoid().transform.position;
            }

            playerPositionVelocity = Vector3.zero;
            cameraSpeed = 0f;
            cameraLerp = defaultCameraLerp;

            //Reset cams bake
            this.currentCams.Clear();
            // During an animation, every zone of the place counts as baked.
            this.bakedCams.Clear();
            foreach (ZoneCamera camZone in currentPlace.zones)
            {
                this.bakedCams.Add(camZone);
            }
        }

        //We're not in an animation
        else if (gameController.IsInGame() | forcePosition)
        {
            // This branch reads the player without a null check, so a player controller must exist
            // here.
            HumanoidMove humanoidMove = player.GetHumanoid();
            //The player collision trigger's position
            Transform pCollider = player.collisionTrigger;
            Vector3 posColObjective = pCollider.position;
            bool hasAnchor = humanoidMove.HasAnchor();

            Vector3 playerPosition;
            // With an anchor, the humanoid's transform is tracked instead of the controller's.
            if (hasAnchor)
            {
                playerPosition = player.GetHumanoid().transform.position;
            }
            else
            {
                playerPosition = player.transform.position;
            }

            //Get cams to know how many cams are activated
            int camsCount = 0;
            // camsCount uses the real player position, not the lagging trigger, to count the zones
            // the player is in.
            foreach (ZoneCamera camZone in currentPlace.zones)
            {
                if (camZone.HasCollider() && camZone.IsTriggered(playerPosition))
                {
                    camsCount++;
                }
            }

            if (!forcePosition)
            {
                //Try to position camera
                Vector3 scoutVector = pCollider.position - playerPosition;

                //Do raycasts to check if it's necessary to use the cam detected with raycast instead of the player
                if (camsCount <= 1 && !hasAnchor)
                {
                    foreach (RaycastHit hit in Physics.RaycastAll(playerPosition, scoutVector, scoutVector.magnitude, LayerMask.GetMask("ZoneCamera")))
                    {
                        ZoneCamera cam = hit.collider.GetComponentInParent<ZoneCamera>();
                        if (cam != null && cam.HasCollider() && cam.IsTriggered(pCollider.position) && !cam.IsTriggered(playerPosition))
                        {
                            //Add an offset to the borders to ensure inner triggering
                            playerPosition = hit.point + hit.normal * Mathf.Min(defaultCameraExitOffset, Utils.Distance2D(hit.point, playerPosition));
                            break;
                        }
                    }
                }

                // cameraLerp is the smooth time here. It comes from the previous frame, and is
                // kept positive by the fallback further down.
                pCollider.position = Vector3.SmoothDamp(pCollider.position, playerPosition, ref this.playerPositionVelocity, cameraLerp);
            }

            currentCams.Clear();
            this.forcedCamZone = null;
            // Forced zones are tested against the real player position, the others against the
            // lagging trigger. If several forced zones match, the last one in list order wins, but
            // every matching zone still joins currentCams.
            foreach (ZoneCamera camZone in currentPlace.zones)
            {
                if (camZone.HasCollider())
                {
                    if (camZone.forcedCamera && camZone.IsTriggered(playerPosition))
                    {
                        currentCams.Add(camZone);
                        forcedCamZone = camZone;

                        //Register the cam as a baked one
                        if (!bakedCams.Contains(camZone))
                        {
                            bakedCams.Add(camZone);
                        }
                    }
                    else
                    {
                        if (camZone.IsTriggered(pCollider.position))
                        {
                            currentCams.Add(camZone);

                            //Register the cam as a baked one
                            if (!bakedCams.Contains(camZone))
                            {
                                bakedCams.Add(camZone);
                            }
                        }
                    }
                }
            }

            //Compute the zoneCameras' bounds
            ZoneCamera[] camsArray = currentCams.ToArray();
            //Warn the zone we changed
            if (currentCams.Count > 0)
            {
                //If the zone is different (or the zone before this one was a PlayerCamera)
                if (cameraController.GetTargetZone().IsPlayerCamera())
                {
                    if (forcedCamZone == null)
                    {
                        if (previousCams.Length == camsArray.Length)
                        {
                            //If the newCam is different
                            foreach (ZoneCamera c in camsArray)
                            {
                                bool contains = false;
                                //Search for same camera in previousCam
                                foreach (ZoneCamera oldC in previousCams)
                                {
                                    if (c.GetCamZoneId() == oldC.GetCamZoneId())
                                    {
                                        contains = true;
                                        break;
                                    }
                                }
                                //If new cam not in old camZone
                                if (!contains)
                                {
                                    gameController.GetPlaceController().GetCurrentPlace().OnChangeCamera(this);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            gameController.GetPlaceController().GetCurrentPlace().OnChangeCamera(this);
                        }
                    }
                    else
                    {
                        // A forced zone takes the camera over directly. The trigger snaps to the
                        // player, so it doesn't drift while the camera is forced.
                        cameraController.LookToCameraDefinition(forcedCamZone, false);

                        pCollider.position = playerPosition;
                        playerPositionVelocity = Vector3.zero;
                        cameraSpeed = 0f;
                    }
                }

                //If the zone is different and the zone before this one was not a PlayerCamera
                else
                {
                    // A non-player zone is active (for example a former forced zone) and none is
                    // forced now, so hand the camera back to this player camera and snap the
                    // trigger.
                    if (forcedCamZone == null)
                    {
                        cameraController.LookToCameraDefinition(this, false);

                        pCollider.position = playerPosition;
                        playerPositionVelocity = Vector3.zero;
                        cameraSpeed = 0f;
                    }
                }
            }

            // An empty frame is stored too, so the next non-empty frame has a different count and
            // counts as a change.
            previousCams = camsArray;

            // The strongest lerp of the active zones wins; for lerps 0.2 and 0.5 the result is
            // 0.5.
            this.cameraLerp = 0f;
            foreach (ZoneCamera camZone in currentCams)
            {
                //Get the strongest lerp. It will be the camera lerp
                cameraLerp = Mathf.Max(cameraLerp, camZone.cameraLerp);
            }

            //If in 1 zoneCam, immediatly collide the camera with the border
            if (currentCams.Count == 1 && forcedCamZone == null && !forcePosition)
            {
                // Snap the trigger onto the player, unless the player stands in several zones
                // without an anchor. In that case the trigger stops just past the first other
                // zone's collider hit on the way to the player, using the stronger of the two
                // lerps.
                if (camsCount <= 1 | hasAnchor)
                {
                    pCollider.position = playerPosition;
                    this.playerPositionVelocity = Vector3.zero;
                }
                else
                {
                    //If an other camera is harvested by a raycast from this player's position,
                    //add lerp of the 2 cams, the stronger lerp will win
                    var camZone = currentCams.ToArray()[0];
                    Vector3 scoutVector = playerPosition - pCollider.position;

                    foreach (RaycastHit hit in Physics.RaycastAll(pCollider.position, scoutVector, scoutVector.magnitude, LayerMask.GetMask("ZoneCamera")))
                    {
                        //If it's a zoneCamera and not the previous zone camera (it can harvest because there are 2 separated collider)
                        ZoneCamera zone = hit.collider.GetComponentInParent<ZoneCamera>();
                        // Hits on the same zone's own colliders are skipped by comparing instance
                        // ids.
                        if (zone != null && camZone != null && camZone.GetInstanceID() != zone.GetInstanceID())
                        {
                            this.cameraLerp = Mathf.Max(camZone.cameraLerp, zone.cameraLerp);
                            pCollider.position = hit.point + scoutVector.normalized * 0.0001f;
                            this.playerPositionVelocity = Vector3.zero;
                            break;
                        }
                    }
                }
            }

            // Zones with a lerp of 0 fall back to the default, so the SmoothDamp time stays
            // positive.
            if (cameraLerp <= 0f)
            {
                cameraLerp = PlayerCamera.defaultCameraLerp;
            }

            //Test if it's possible to position the camera where the player is
            if (currentCams.Count > 0)
            {
                //Set camera euler angle
                float distSum = 0f;

                Vector3 playerColliderPosition = pCollider.transform.position;
                //Get the sum of the distances of every camZone
                foreach (ZoneCamera camZone in currentCams)
                {
                    // ComputeBorderDist must run before GetBorderDist, which only returns the last
                    // computed value. Both measure from the trigger, not the player.
                    camZone.ComputeBorderDist(playerColliderPosition);

                    distSum += camZone.GetBorderDist();
                }

                //If the player is at least 1 zoneCamera
                if (distSum > 0f)
                {
                    Vector3 newCamPosition = Vector3.zero;
                    Vector3 newCamRotation = Vector3.zero;
                    float newCamShadowDistance = 0f;
                    float newCamFov = 0f;

                    //Get the weighted sum of the position, rotation... depending on the distance of the player on every camera
                    foreach (ZoneCamera camZone in currentCams)
                    {
                        float weight;

                        if (currentCams.Count == 1)
                        {
                            weight = 1f;
                        }
                        else
                        {
                            // Weight is proportional to depth inside each zone. Border distances 1
                            // and 3 give weights 0.25 and 0.75.
                            weight = camZone.GetBorderDist() / distSum;
                        }

                        newCamPosition += camZone.GetCameraPosition() * weight;
                        // Rotations are blended per euler component, so zones sharing a view
                        // should store angles in the same range.
                        newCamRotation += camZone.GetEulerCameraRotation() * weight;
                        newCamShadowDistance += camZone.GetShadowDistance() * weight;
                        newCamFov += camZone.GetCameraFov() * weight;
                    }

                    Vector3 disPos = newCamPosition - this.currentPosition;
                    float disPosMag = disPos.magnitude;
                    float speedDelta = Time.deltaTime * place.cameraSpeed.GetAcceleration();
                    //Still maths
                    if (currentCams.Count <= 1 && (cameraSpeed * Time.deltaTime) > disPosMag && !hasAnchor)
                    {
                        cameraSpeed -= speedDelta;
                    }
                    //Else, the player is moving be speedy. Don't anticipate
                    else
                    {
                        // Otherwise, speed up when the player moves across several zones, is
                        // anchored, or the camera is falling behind, then cap at the place's
                        // maximum.
                        if ((humanoidMove.IsMoving() && camsCount > 1) | hasAnchor | (cameraSpeed * Time.deltaTime) < disPosMag)
                        {
                            cameraSpeed += speedDelta;
                        }
                        cameraSpeed = Mathf.Min(cameraSpeed, place.cameraSpeed.GetSpeedMax());
                    }
                    // Keep at least one frame's acceleration, so the camera always makes some
                    // progress.
                    cameraSpeed = Mathf.Max(cameraSpeed, speedDelta);

                    //Test if the speed will not overflow the distance
                    if (disPosMag > 0f)
                    {
                        // Fraction of the remaining gap covered this frame. At speed 2, a delta
                        // time of 0.02 and a gap of 0.1, the ratio is 0.4.
                        float moveRatio = Mathf.Clamp01(cameraSpeed * Time.deltaTime / disPosMag);
                        if (moveRatio < 1f && !forcePosition)
                        {
                            //Add the increment
                            this.currentPosition += disPos * moveRatio;
                            // Rotation, shadow distance and fov use the same ratio, so all of them
                            // arrive together with the position.
                            this.currentRotation += (newCamRotation - this.currentRotation) * moveRatio;
                            this.currentShadowDistance += (newCamShadowDistance - this.currentShadowDistance) * moveRatio;
                            this.currentCameraFov += (newCamFov - this.currentCameraFov) * moveRatio;

                            //A SmoothDamp eq to Lerp(collider.transform.position, playerObjective, man_cam_lerp_speed);
                            if (forcedCamZone == null && !hasAnchor)
                            {
                                // Scale this frame's trigger movement by the same ratio, so the
                                // trigger doesn't outrun the camera. The velocity is rewritten to
                                // match for the next SmoothDamp.
                                pCollider.position = posColObjective + (pCollider.position - posColObjective) * moveRatio;
                                playerPositionVelocity = (pCollider.position - posColObjective) / Time.deltaTime;
                            }
                        }
                        //Else set positions directly
                        else
                        {
                            this.currentPosition = newCamPosition;
                            this.currentRotation = newCamRotation;
                            this.currentShadowDistance = newCamShadowDistance;
                            this.currentCameraFov = newCamFov;

                            // Limit speed to what this frame needed, so the next frame doesn't
                            // start too fast.
                            cameraSpeed = Mathf.Min(cameraSpeed, disPosMag / Time.deltaTime);
                        }
                    }
                    //If the distance is 0, we changed camera, check if it's the same zoneCamera
                    else
                    {
                        // No distance left: the camera is on target. The baked list is rebuilt
                        // only when the set of zones changed.
                        bool foundDifferentCams = this.bakedCams.Count != this.currentCams.Count;

                        this.currentPosition = newCamPosition;
                        this.currentRotation = newCamRotation;
                        this.currentShadowDistance = newCamShadowDistance;
                        this.currentCameraFov = newCamFov;

                        //Search for different camera
                        if (!foundDifferentCams)
                        {
                            //Compare with baked cams
                            foreach (ZoneCamera camZone in this.currentCams)
                            {
                                if (!this.bakedCams.Contains(camZone))
                                {
                                    foundDifferentCams = true;
                                    break;
                                }
                            }
                        }

                        //We have a different cam or we need to register a cam
                        if (foundDifferentCams)
                        {
                            //Rebake the cams
                            this.bakedCams.Clear();
                            this.bakedCams.AddRange(this.currentCams);
                        }

                        cameraSpeed = 0f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Automatically called after the cameraController's transition 
    /// Make sure middleCamera and collider are where they are supposed to be
    /// </summary>
    public void AfterCutout()
    {
        GameController gameController = GameController.GetInstance();
        var player = gameController.GetPlayerController();
        if (player != null)
        {
            // Reattach the trigger to the player with no offset, then run a forced LateLoop so the
            // camera snaps to the new spot.
            player.collisionTrigger.SetParent(player.transform);
            player.collisionTrigger.localPosition = Vector3.zero;
            player.collisionTrigger.localRotation = Quaternion.identity;
        }
        this.LateLoop(gameController.GetPlaceController().GetCurrentPlace(), true);
    }

    /// <summary>
    /// Update things when changing the zoneCamera
    /// </summary>
    /// <param name="newZone">The new ZoneCamera</param>
    public void OnChangePlace(AbstractZoneCamera newZone)
    {
        //Update player tracking
        PlayerController player = GameController.GetInstance().GetPlayerController();

        // While a close zoom is open, the camera state and zone lists are kept. The trigger is
        // still reattached and motion reset.
        if (!GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom())
        {
            this.currentPosition    = newZone.GetCameraPosition();
            this.currentRotation    = newZone.GetEulerCameraRotation();
            this.currentShadowDistance = newZone.GetShadowDistance();
            this.currentCameraFov   = newZone.GetCameraFov();

            // The lists are created on the first call, which comes from Init.
            if (currentCams == null)
            {
                this.currentCams = new List<ZoneCamera>();
            }

            if (bakedCams == null)
            {
                this.bakedCams = new List<ZoneCamera>();
            }

            this.currentCams.Clear();
            this.bakedCams.Clear();

            //If the zone camera is of current type ZoneCamera, insert it in zone cam list
            if (newZone.GetType().Equals(typeof(ZoneCamera)))
            {
                this.currentCams.Add((ZoneCamera)newZone);
                this.bakedCams.Add((ZoneCamera)newZone);
            }

            // previousCams must not be null, since LateLoop reads its Length.
            this.previousCams = this.currentCams.ToArray();
            this.place = newZone.GetPlace();
            this.forcedCamZone = null;
        }
        
        if (player != null)
        {
            player.collisionTrigger.SetParent(player.transform);
            player.collisionTrigger.localPosition = Vector3.zero;
            player.collisionTrigger.localRotation = Quaternion.identity;
        }

        this.playerPositionVelocity = Vector3.zero;
        this.cameraSpeed = 0f;
        this.cameraLerp = PlayerCamera.defaultCameraLerp;
    }

    /// <summary>
    /// Get the camera position
    /// </summary>
    /// <returns>the camera position (Vector3)</returns>
    public Vector3 GetCameraPosition()
    {
        return this.currentPosition;
    }

    /// <summary>
    /// Get the camera rotation
    /// </summary>
    /// <returns>the camera rotation (Quaternion)</returns>
    public Quaternion GetCameraRotation()
    {
        return Quaternion.Euler(this.currentRotation);
    }

    /// <summary>
    /// Get the camera rotation
    /// </summary>
    /// <returns>the camera rotation</returns>
    public Vector3 GetEulerCameraRotation()
    {
        return this.currentRotation;
    }

    /// <summary>
    /// Get the shadow distance for the camera
    /// </summary>
    /// <returns>the shadow distance</returns>
    public float GetShadowDistance()
    {
        return this.currentShadowDistance;
    }

    /// <summary>
    /// Get the camera fov
    /// </summary>
    /// <returns>the camera fov</returns>
    public float GetCameraFov()
    {
        return currentCameraFov;
    }

    /// <summary>
    /// Get the trigger for the zoneCamera
    /// </summary>
    /// <returns>the trigger</returns>
    public string GetAnimationTrigger()
    {
        return "";
    }

    /// <summary>
    /// Tell if the player is hidden or not for this camera
    /// </summary>
    /// <returns>true if the player is hidden</returns>
    public bool IsHidePlayer()
    {
        return false;
    }

    /// <summary>
    /// Tells if the player is paused during this camera's animation
    /// </summary>
    /// <returns>true if the player is paused</returns>
    public bool IsPausePlayer()
    {
        return false;
    }

    /// <summary> 
    /// Tell if the cursor must be disabled or not for this camera
    /// </summary>
    /// <returns>True if cursor must be disbled </returns>
    public bool IsDisableCursor()
    {
        return false;
    }

    /// <summary>
    /// Gives the specific position to set the sound on
    /// </summary>
    /// <returns> the specific position</returns>
    public Transform GetSpecificSoundPosition()
    {
        return null;
    }

    /// <summary>
    /// Gets the current place
    /// </summary>
    /// <returns> the current place</returns>
    public Place GetPlace()
    {
        return this.place;
    }

    /// <summary>
    /// Tells if camera is the same one
    /// </summary>
    /// <param name="otherCamZone"></param>
    /// <returns></returns>
    public bool IsSameCamZone(AbstractZoneCamera otherCamZone)
    {
        // True when any zone currently active matches the other zone's id.
        foreach (ZoneCamera c in currentCams)
        {
            if (c.GetCamZoneId() == otherCamZone.GetCamZoneId())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Gets the current camera zone Id
    /// </summary>
    /// <returns>current camera zone Id</returns>
    public int GetCamZoneId()
    {
        // A player camera has no single zone id. Comparisons go through IsSameCamZone on its
        // current zones instead.
        return -1;
    }

    /// <summary>
    /// Tell if the camera is a player camera
    /// </summary>
    /// <returns>True if the camera is a player camera</returns>
    public bool IsPlayerCamera()
    {
        return true;
    }

    /// <summary>
    /// Disable hatching effect ?
    /// </summary>
    /// <returns>Changed</returns>
    public bool DisableHatchingEffect()
    {
        foreach (ZoneCamera c in currentCams)
        {
            if (c.DisableHatchingEffect())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Get if we can run or not
    /// </summary>
    /// <returns>true if we are stuck walking</returns>
    public bool ForcePlayerWalk()
    {
        foreach (ZoneCamera c in currentCams)
        {
            if (c.ForcePlayerWalk())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Get if we should stop walking or not
    /// </summary>
    /// <returns>true if we are stuck running</returns>
    public bool ForcePlayerRun()
    {
        foreach (ZoneCamera c in currentCams)
        {
            if (c.ForcePlayerRun())
            {
                return true;
            }
        }
        return false;
    }

}
