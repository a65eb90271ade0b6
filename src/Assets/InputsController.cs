/*
 * Turns player input into game actions for mouse and pad devices. Subclasses implement the many
 * abstract per-device queries, and this base class holds the logic they share. That shared logic
 * debounces the cursor-off state, dispatches shortcuts in UI priority order and opens the
 * inventory. It also runs chains of physics raycasts against the decor layers, which find where
 * and how the player can hide against a wall and fill a WalkSpot.WalkSpotDefinition with a target
 * position, crouch and corner flags and directions. The constructor must run first, because every
 * raycast and the click-layer choice read the masks it builds.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using Rewired;
using Rewired.ControllerExtensions;

[Serializable]
public abstract class InputsController
{
    /// <summary>
    /// Bitmask from LayerMask.GetMask, not a layer index, passed straight to Physics.Raycast; every
    /// hide, border and ground test casts against it.
    /// </summary>
    protected int decorsLayer;
    /// <summary>
    /// Same kind of bitmask but also holding DecorsNonCliquable; used where sight or cover matters
    /// (low-wall top test, cover and hide checks), so decor that cannot be clicked still blocks.
    /// </summary>
    protected int visuLayer;
    protected Camera mainCamera;
    /// <summary>
    /// Rewired player 0, taken once in the constructor.
    /// </summary>
    protected Player player;

    /// <summary>
    /// Pending-change flag for the cursor-off debounce in SetCursorOff; while it is set,
    /// IsCursorOff already answers true.
    /// </summary>
    protected bool cursorHaveChanged;
     
    /// <summary>
    /// Tuning values in world units for the hide raycasts. normalThreshold is the tolerance on
    /// normal components: |y| below 0.01 counts as a vertical face, y above 0.99 as flat ground.
    /// </summary>
    [SerializeField] static float normalThreshold = 0.01f;
    [SerializeField] static float playerRadius = 0.45f;
    [SerializeField] static float playerCornerRadius = 0.35f;
    [SerializeField] static float playerCornerDownRadius = 0.45f;
    [SerializeField] static float playerSize = 2f;
    [SerializeField] static float playerSizeMin = 0.8f;
    [SerializeField] static float borderDistMax = 0.9f;
    [SerializeField] static float borderBackTest = 0.5f;
    [SerializeField] static float outWallTest = 0.3f;
    [SerializeField] static float downSizeMax = 1.2f;
    [SerializeField] static float coverWallDistMax = 0.51f;
    [SerializeField] static float hideDistMax = 1.2f;

    /// <summary>
    /// MOUSE is the only value CheckShortcuts tests for by name; every other value takes the pad
    /// side of those tests.
    /// </summary>
    public enum ControllerType
    {
        MOUSE = 0,
        XBOX = 1,
        PS = 2,
        NINTENDO = 3,
        SWITCH = 4
    }

    public enum ImageType { PS4 = 2, PS5 = 7 }

    /// <summary>
    /// Mask of Decors, PNJ and OnlyCliquable, returned by GetClicLayer while neither journal nor
    /// inventory is open.
    /// </summary>
    private int clickLayer;

    /// <summary>
    /// Journal-only mask, used for clicks while the journal or inventory is open.
    /// </summary>
    private int inventoryClickLayer;

    public InputsController(Camera newMainCamera)
    {
        player = Rewired.ReInput.players.GetPlayer(0);

        clickLayer = LayerMask.GetMask("Decors", "PNJ", "OnlyCliquable");

        inventoryClickLayer = LayerMask.GetMask("Journal");
        
        decorsLayer = LayerMask.GetMask("Decors");
        visuLayer = LayerMask.GetMask("Decors", "DecorsNonCliquable");
        mainCamera = newMainCamera;

        // Writes the field declared further down; both cursor flags start cleared, so the cursor
        // counts as shown.
        cursorOff = false;
        cursorHaveChanged = false;
    }

    public abstract void Loop();

    public abstract void PhysicLoop();

    public abstract void EnterUI(OverableUI newUI);

    public abstract void ExitUI(OverableUI newUI);

    public abstract void ExitAllUI();

    public abstract AbstractSpot SearchNewSpot(Vector3 defaultPosition, out InteractiveCursorType outCursorType, out OverableInteractive newInteractive, out ItemReceiver itemReceiver);

    public abstract InteractiveCursorType GetCursorType();

    public abstract void SetCursor(InteractiveCursorType newCursorType, bool cursorOff);

    public abstract void Interact();

    public abstract bool OnGameClic();

    public abstract bool OnUiClic();

    public abstract bool OnOpenJournalClic();

    public abstract bool OnDoubleClic();

    public abstract bool OnTripleClic();

    public abstract bool OnStartDrag();

    public abstract bool OnEndDrag();

    public abstract void ForceExitDrag();

    public abstract bool CanClick();

    public abstract OverableUI GetOverUI();

    public abstract OverableUI GetPreviousOverUI();

    public abstract Vector2 GetStickDirection();

    public abstract float GetStickForce();

    public abstract void EnterDragUI(DragableUI newDrag);

    public abstract bool IsDragging();

    public abstract void RemovePreviousInteractive();

    public abstract Vector3 GetCursorPosition();

    public abstract void DisplayCursor(bool displayCursor);

    public abstract Vector3 MoveDirection(Vector3 center);

    public abstract Collider PointerRayCast(int layer);

    public abstract void PostLoop();

    #region SHORTCUT
    public abstract void OnShortcuts();
    public abstract bool IsShortcutJournal();
    public abstract bool IsShortcutInventory();
    public abstract bool IsShortcutEscape();
    public abstract bool IsShortcutValid();
    public abstract bool IsShortcutPause();
    public abstract bool IsShortcutPrev();
    public abstract bool IsShortcutNext();
    public abstract bool IsShortcutAnnotation();
    public abstract bool IsShortcutDeleteRune();
    public abstract void CheckJournalOngletShortcuts(Journal journal);
    public abstract void CheckUseItemShortcuts(Inventory inventory);
    public abstract void CheckTerminalShortcuts();
    public abstract void CheckInGameShortcuts();
    public abstract bool ForceTimeScale();
    #endregion SHORTCUT

    public abstract InputsController.ControllerType GetControllerType();

    protected abstract ItemReceiver GetCurrentItemReceiver();

    #region CONTROLLER_CHANGE
    public abstract bool TrySwitchControllerType(ref InputsController oldInputs, bool isAnnoatationOpen, bool force);
    public abstract bool IsOnClic();
    public abstract InputsController GetStartInputsController();
    #endregion CONTROLLER_CHANGE

    #region VIRTUAL_KEYBOARD
    public abstract bool VirtualKeyboardShift();
    public abstract bool VirtualKeyboardSpace();
    public abstract bool VirtualKeyboardBackspace();
    public abstract bool VirtualKeyboardValid();
    public abstract bool VirtualKeyboardPrevCaret();
    public abstract bool VirtualKeyboardNextCaret();
    #endregion VIRTUAL_KEYBOARD

    public abstract PadStick GetPadStick();

    /// <summary>
    /// Picks which mask pointer raycasts should use: the Journal layer while the inventory or
    /// journal is open, so world objects behind that UI cannot be clicked, else the world click
    /// mask.
    /// </summary>
    protected int GetClicLayer()
    {
        GameController gameController = GameController.GetInstance();
        if (gameController.GetInventory().IsOpened() || gameController.GetJournal().IsOpened())
        {
            return inventoryClickLayer;
        }
        return clickLayer;
    }

    /// <summary>
    /// Reduces to cursorOff || cursorHaveChanged, so it reports off as soon as a change is pending
    /// in either direction. Example: cursor on, one SetCursorOff(true, false) call, and this
    /// returns true while DisplayCursor() still returns true.
    /// </summary>
    public bool IsCursorOff()
    {
        return cursorOff || (cursorHaveChanged && !cursorOff);
    }
    public bool DisplayCursor()
    {
        return !cursorOff;
    }
    /// <summary>
    /// Debounce: without force, a new value must be asked for on two calls in a row before it is
    /// applied. The first differing call only raises cursorHaveChanged, and a call that matches the
    /// current value clears it. Example: off=false, then true, true sets off=true on the second
    /// call; false, true in between would cancel.
    /// </summary>
    public void SetCursorOff(bool newCursorOff, bool force)
    {
        if (force)
        {
            cursorOff = newCursorOff;
            cursorHaveChanged = false;
        }
        else
        {
            if (cursorOff != newCursorOff)
            {
                if (cursorHaveChanged)
                {
                    cursorOff = newCursorOff;
                }
                else
                {
                    cursorHaveChanged = true;
                }
            }
            else
            {
                cursorHaveChanged = false;
            }
        }
    }
    /// <summary>
    /// Returns the hit to use for hide logic, with the HideFlag/HideStaticFlag found on its
    /// collider. When the clicked collider has neither flag and the surface is not a vertical face,
    /// it probes around the click for a flagged wall.
    /// </summary>
    private RaycastHit SearchHideFlag(RaycastHit targetRay, out HideFlag hideFlag, out HideStaticFlag staticHideFlag)
    {
        hideFlag = targetRay.collider.GetComponent<HideFlag>();
        staticHideFlag = targetRay.collider.GetComponent<HideStaticFlag>();

        // FEATURE RAYCAST VAUT PAS LES CONTOURS DE CACHES SURTOUT SUR SLOPE, DU COUP ON DÃ?TECTE LES CONTOURS AVANT
        if (hideFlag == null && staticHideFlag == null && Mathf.Abs(targetRay.normal.y) > InputsController.normalThreshold)
        {
            // Probes start 0.8 above the clicked point and reach 1.2 along each world axis in the
            // order forward, back, left, right; the first hit whose collider carries a flag wins.
            Vector3 rayOrigin = targetRay.point + Vector3.up * playerSizeMin;
            RaycastHit newHit;
            if (Physics.Raycast(rayOrigin, Vector3.forward, out newHit, hideDistMax, decorsLayer))
            {
                hideFlag = newHit.collider.GetComponent<HideFlag>();
                staticHideFlag = newHit.collider.GetComponent<HideStaticFlag>();
                if (hideFlag != null || staticHideFlag != null)
                {
                    return newHit;
                }
            }
            if (Physics.Raycast(rayOrigin, Vector3.back, out newHit, hideDistMax, decorsLayer))
            {
                hideFlag = newHit.collider.GetComponent<HideFlag>();
                staticHideFlag = newHit.collider.GetComponent<HideStaticFlag>();
                if (hideFlag != null || staticHideFlag != null)
                {
                    return newHit;
                }
            }
            if (Physics.Raycast(rayOrigin, Vector3.left, out newHit, hideDistMax, decorsLayer))
            {
                hideFlag = newHit.collider.GetComponent<HideFlag>();
                staticHideFlag = newHit.collider.GetComponent<HideStaticFlag>();
                if (hideFlag != null || staticHideFlag != null)
                {
                    return newHit;
                }
            }
            if (Physics.Raycast(rayOrigin, Vector3.right, out newHit, hideDistMax, decorsLayer))
            {
                hideFlag = newHit.collider.GetComponent<HideFlag>();
                staticHideFlag = newHit.collider.GetComponent<HideStaticFlag>();
                if (hideFlag != null || staticHideFlag != null)
                {
                    return newHit;
                }
            }
        }
        // Falls back to the original hit; the outs are then null unless the original collider had
        // a flag.
        return targetRay;
    }

    /// <summary>
    /// Fills param for a walk target from a clicked hit. With no flag it only snaps a point in
    /// front of a clicked wall down to the ground. A static flag gives exact authored values. A
    /// HideFlag drives the probe chain of DetectDownOrOnAngle and DetectBorderOrtho. skipHide
    /// bypasses every flag lookup.
    /// </summary>
    public void DetectHideConfiguration(RaycastHit targetRay, WalkSpot.WalkSpotDefinition param, bool skipHide)
    {
        HideFlag hideFlag;
        HideStaticFlag staticHideFlag;
        if (skipHide)
        {
            hideFlag = null;
            staticHideFlag = null;
        }
        else
        {
            targetRay = SearchHideFlag(targetRay, out hideFlag, out staticHideFlag);
        }

        RaycastHit newHit;
        if (hideFlag == null)
        {
            if (staticHideFlag == null)
            {
                // Only for a vertical face: drop a ray from 0.45 out from the wall, so the target
                // stands one player radius in front of it, and keep it only if that ground point
                // is on the nav mesh.
                if (Mathf.Abs(targetRay.normal.y) < InputsController.normalThreshold
                    && Physics.Raycast(
                        targetRay.point
                            + targetRay.normal * InputsController.playerRadius,
                        Vector3.down,
                        out newHit,
                        float.MaxValue,
                        decorsLayer)
                    )
                {
                    if (GameController.GetInstance().GetPlayerController().GetHumanoid().IsOnNavMesh(newHit.point))
                    {
                        param.targetPosition = newHit.point;
                    }
                }
                // Plain walk targets never crouch or hug a corner, even when the ground probe
                // failed and targetPosition is left as it was.
                param.down = false;
                param.onAngle = false;
                return;
            }
            param.down = staticHideFlag.down;
            param.onAngle = staticHideFlag.onAngle;
            // Authored offset expressed in the flag's local axes without scale: for offset (1,0,2)
            // the target is 1 along its right and 2 along its forward from its position.
            param.targetPosition = staticHideFlag.transform.position + staticHideFlag.transform.right * staticHideFlag.offset.x + staticHideFlag.transform.up * staticHideFlag.offset.y + staticHideFlag.transform.forward * staticHideFlag.offset.z;
            // angleDirection is only written for corner flags; otherwise the previous value stays
            // in param.
            if (staticHideFlag.onAngle)
            {
                switch (staticHideFlag.angleDirection)
                {
                    case HideStaticFlag.HideStaticFlagWay.RIGHT:
                        param.angleDirection = staticHideFlag.transform.right;
                        break;
                    case HideStaticFlag.HideStaticFlagWay.LEFT:
                        param.angleDirection = -staticHideFlag.transform.right;
                        break;
                    case HideStaticFlag.HideStaticFlagWay.FORWARD:
                        param.angleDirection = staticHideFlag.transform.forward;
                        break;
                    case HideStaticFlag.HideStaticFlagWay.BACKWARD:
                        param.angleDirection = -staticHideFlag.transform.forward;
                        break;
                }
            }
            // An enum value outside the four listed cases leaves hideNormal unchanged.
            switch (staticHideFlag.hideNormal)
            {
                case HideStaticFlag.HideStaticFlagWay.RIGHT:
                    param.hideNormal = staticHideFlag.transform.right;
                    break;
                case HideStaticFlag.HideStaticFlagWay.LEFT:
                    param.hideNormal = -staticHideFlag.transform.right;
                    break;
                case HideStaticFlag.HideStaticFlagWay.FORWARD:
                    param.hideNormal = staticHideFlag.transform.forward;
                    break;
                case HideStaticFlag.HideStaticFlagWay.BACKWARD:
                    param.hideNormal = -staticHideFlag.transform.forward;
                    break;
            }
        }
        else
        {
            bool testX = false;
            bool testZInvertSens = false;


            bool border;
            RaycastHit lastRay;
            // With yHide, a click on a floor is first moved to the vertical edge behind it. border
            // then marks the result as coming from another side, which DetectDownOrOnAngle uses to
            // skip its plain ground fallback.
            if (hideFlag.yHide)
            {
                border = DetectBorder(targetRay, out lastRay);
                if (!border)
                {
                    lastRay = targetRay;
                }
            }
            else
            {
                border = false;
                lastRay = targetRay;
            }

            bool testOk;
            // Order of attempts: face along the flag's forward axis, then its right axis, then the
            // perpendicular border probes for each axis. Each later step runs only while no
            // earlier one has set a crouch or corner.
            switch (hideFlag.zHide)
            {
                case HideFlag.HideFlagWay.ON:
                    testOk = this.DetectDownOrOnAngle(hideFlag.transform.forward, lastRay, param, border, ref testZInvertSens);
                    break;
                case HideFlag.HideFlagWay.BACK:
                    testOk = this.DetectDownOrOnAngle(-hideFlag.transform.forward, lastRay, param, border, ref testZInvertSens);
                    break;
                default:
                    testOk = false;
                    break;
            }
            if (!testOk)
            {
                switch (hideFlag.xHide)
                {
                    case HideFlag.HideFlagWay.ON:
                        testOk = this.DetectDownOrOnAngle(hideFlag.transform.right, lastRay, param, border, ref testX);
                        break;
                    case HideFlag.HideFlagWay.BACK:
                        testOk = this.DetectDownOrOnAngle(-hideFlag.transform.right, lastRay, param, border, ref testX);
                        break;
                }
            }
            if (!testOk)
            {
                // The forward-axis border probe is skipped when the right axis is active and the
                // forward face was already examined (testZInvertSens set).
                if (hideFlag.xHide == HideFlag.HideFlagWay.OFF || !testZInvertSens)
                {
                    switch (hideFlag.zHide)
                    {
                        case HideFlag.HideFlagWay.ON:
                            testOk = this.DetectBorderOrtho(targetRay, hideFlag.transform.forward, param);
                            break;
                        case HideFlag.HideFlagWay.BACK:
                            testOk = this.DetectBorderOrtho(targetRay, -hideFlag.transform.forward, param);
                            break;
                    }
                }
            }
            if (!testOk)
            {
                // Same rule mirrored: the right-axis border probe is skipped when the forward axis
                // is active and the right face was already examined.
                if (hideFlag.zHide == HideFlag.HideFlagWay.OFF || !testX)
                {
                    switch (hideFlag.xHide)
                    {
                        case HideFlag.HideFlagWay.ON:
                            testOk = this.DetectBorderOrtho(targetRay, hideFlag.transform.right, param);
                            break;
                        case HideFlag.HideFlagWay.BACK:
                            testOk = this.DetectBorderOrtho(targetRay, -hideFlag.transform.right, param);
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Looks for a flagged face perpendicular to the clicked one. The ray starts 0.3 inside the
    /// clicked surface and 2 out along orthoDirection, then travels 3 back, ending 1 past the
    /// clicked plane. A flagged hit is evaluated as an inverted side, so it never falls back to a
    /// plain ground target.
    /// </summary>
    private bool DetectBorderOrtho(RaycastHit targetRay, Vector3 orthoDirection, WalkSpot.WalkSpotDefinition param)
    {
        RaycastHit newHit;
        if (Physics.Raycast(
            targetRay.point
                - targetRay.normal * 0.3f + orthoDirection * 2f,
            -orthoDirection,
            out newHit,
            2f + 1f,
            decorsLayer))
        {
            if (newHit.collider.GetComponent<HideFlag>() != null)
            {
                return DetectDownOrOnAngle(newHit.normal, newHit.point, param, true);
            }
        }
        return false;
    }

    /// <summary>
    /// Only for flat ground (|normal.y| at least 0.99). It starts 2 units beyond the clicked point,
    /// away from the camera in the horizontal plane and 0.2 below the surface, then casts back
    /// toward the point without a distance limit. Success needs a vertical face, meaning the
    /// surface ends within those 2 units on the far side from the camera.
    /// </summary>
    private bool DetectBorder(RaycastHit targetRay, out RaycastHit borderHit)
    {
        if (Mathf.Abs(targetRay.normal.y) >= 1 - InputsController.normalThreshold)
        {
            Vector3 backwardsPos = targetRay.point + new Vector3(targetRay.point.x - mainCamera.transform.position.x, 0, targetRay.point.z - mainCamera.transform.position.z).normalized * 2f;
            backwardsPos = new Vector3(backwardsPos.x, targetRay.point.y - 0.2f, backwardsPos.z);
            if (Physics.Raycast(backwardsPos, new Vector3(targetRay.point.x - backwardsPos.x, 0, targetRay.point.z - backwardsPos.z), out borderHit, float.MaxValue, decorsLayer)
                && Mathf.Abs(borderHit.normal.y) < InputsController.normalThreshold)
            {
                return true;
            }
        }
        // A default hit on failure; callers must not read it and substitute targetRay instead.
        borderHit = new RaycastHit();
        return false;
    }

    /// <summary>
    /// Compares the face normal with the flag's hide direction using Utils.Angle2D. Below 10 the
    /// face itself is evaluated; above 170 the far face of a thin obstacle is found and evaluated
    /// as the inverted side. borderTested is raised whenever either face was actually examined, and
    /// nothing happens in between.
    /// </summary>
    private bool DetectDownOrOnAngle(Vector3 hideDir, RaycastHit targetRay, WalkSpot.WalkSpotDefinition param, bool isInvertedSide, ref bool borderTested)
    {
        float angle = Utils.Angle2D(hideDir, targetRay.normal);
        if (angle < 10)
        {
            borderTested = true;
            return DetectDownOrOnAngle(targetRay.normal, targetRay.point, param, isInvertedSide);
        }
        if (angle > 170)
        {
            RaycastHit opposedHit;
            if (SearchOpposedHide(targetRay, out opposedHit))
            {
                borderTested = true;
                return DetectDownOrOnAngle(opposedHit.normal, opposedHit.point, param, true);
            }
        }
        return false;
    }

    /// <summary>
    /// Clears both flags, then for a vertical face finds the ground one player radius (0.45) out
    /// and tests crouching behind a low wall and the two corner positions. Returns true when a
    /// crouch or corner was found.
    /// </summary>
    private bool DetectDownOrOnAngle(Vector3 targetNormal, Vector3 targetPoint, WalkSpot.WalkSpotDefinition param, bool isInvertedSide)
    {
        HumanoidMove humanoid = GameController.GetInstance().GetPlayerController().GetHumanoid();

        param.onAngle = false;
        param.down = false;

        RaycastHit newHit;
        if (Mathf.Abs(targetNormal.y) < InputsController.normalThreshold
            && Physics.Raycast(
                targetPoint
                    + targetNormal * InputsController.playerRadius,
                Vector3.down,
                out newHit,
                float.MaxValue,
                decorsLayer)
            )
        {
            // Ground must lie less than playerSize (2) below the probe start, or the crouch and
            // corner tests are skipped.
            if (newHit.distance < InputsController.playerSize)
            {
                //DETECT SI ON EST SUR LE MEME PLAN + POSSIBLE EN BAS
                RaycastHit downHit;
                // Crouch needs all of these: flat ground, which lies within 1.2 vertically of the
                // clicked point. Nothing visible sits between 1.2 above the ground and 0.675 (0.45
                // × 1.5) toward the wall, so the wall is lower than 1.2 there. A ray from 1.2 up,
                // 0.4545 toward the wall (just past its face), falls within 1.2 onto a level top.
                // The ground point is also on the nav mesh.
                if (newHit.normal.y > 1 - InputsController.normalThreshold
                    && Mathf.Abs(newHit.point.y - targetPoint.y) < InputsController.downSizeMax
                    && !Physics.Raycast(newHit.point + Vector3.up * InputsController.downSizeMax, -targetNormal, out downHit, InputsController.playerRadius * 1.5f, visuLayer)
                    && Physics.Raycast(newHit.point + Vector3.up * InputsController.downSizeMax - targetNormal * InputsController.playerRadius * 1.01f, Vector3.down, out downHit, InputsController.downSizeMax, decorsLayer)
                    && Mathf.Abs(downHit.normal.x) < InputsController.normalThreshold
                    && Mathf.Abs(downHit.normal.z) < InputsController.normalThreshold
                    && humanoid.IsOnNavMesh(newHit.point)
                )
                {
                    param.down = true;
                    param.targetPosition = newHit.point;
                    param.hideNormal = targetNormal;
                }

                // Horizontal normal rotated a quarter turn, running along the wall: normal (1,0,0)
                // gives (0,0,-1). Both senses are tried, and the second receives the first's
                // distance so only a nearer corner can replace it.
                Vector3 borderDir = new Vector3(targetNormal.z, 0, -targetNormal.x);
                Vector3 viewHeigh = newHit.point + Vector3.up * InputsController.playerSizeMin;
                float minDeltaDist = DetectOnAngle(targetNormal, targetPoint, param, borderDir, viewHeigh, float.MaxValue);
                DetectOnAngle(targetNormal, targetPoint, param, -borderDir, viewHeigh, minDeltaDist);
            }

            if (!isInvertedSide && !param.down && !param.onAngle && humanoid.IsOnNavMesh(newHit.point))
            {
                param.targetPosition = newHit.point;
            }
        }
        return param.onAngle || param.down;
    }

    /// <summary>
    /// Tests one end of the wall at 0.8 above the ground. Nothing may block 0.9 along the wall, and
    /// a ray from that point toward the wall over 1.8 must miss, so the wall ends within 0.9.
    /// Stepping 0.5 back, just behind the wall plane, a ray back along the wall must hit its
    /// vertical end face. Returns the distance to the clicked point when the corner is accepted,
    /// else float.MaxValue.
    /// </summary>
    private float DetectOnAngle(Vector3 targetNormal, Vector3 targetPoint, WalkSpot.WalkSpotDefinition param, Vector3 borderDir, Vector3 viewHeigh, float prevDeltaDist)
    {
        HumanoidMove humanoid = GameController.GetInstance().GetPlayerController().GetHumanoid();

        RaycastHit newHit;
        if (!Physics.Raycast(
                viewHeigh,
                borderDir,
                out newHit,
                InputsController.borderDistMax,
                decorsLayer)
            )
        {
            Vector3 borderTestPos = viewHeigh + borderDir * InputsController.borderDistMax;
            if (!Physics.Raycast(
                    borderTestPos,
                    -targetNormal,
                    out newHit,
                    InputsController.playerRadius * 4f,
                    decorsLayer)
                )
            {
                borderTestPos -= targetNormal * InputsController.borderBackTest;
                if (Physics.Raycast(
                        borderTestPos,
                        -borderDir,
                        out newHit,
                        InputsController.borderDistMax,
                        decorsLayer)
                    && Mathf.Abs(newHit.normal.y) < InputsController.normalThreshold)
                {
                    RaycastHit groundHit;
                    if (Physics.Raycast(
                            newHit.point + borderDir * playerRadius,
                            Vector3.down,
                            out groundHit,
                            InputsController.playerSize,
                            decorsLayer))
                    {
                        // Back out 0.5 to one radius in front of the wall, down to ground height,
                        // then pull back along the wall from its end: 0.45 when crouching, 0.35
                        // when standing.
                        Vector3 cornerPosition = newHit.point + targetNormal * InputsController.borderBackTest - Vector3.up * InputsController.playerSizeMin;
                        // param.down may already be true from the crouch test; a corner then
                        // overwrites targetPosition but keeps down, so both flags can end up set.
                        if (param.down)
                        {
                            cornerPosition -= borderDir * playerCornerDownRadius;
                        }
                        else
                        {
                            cornerPosition -= borderDir * playerCornerRadius;
                        }
                        // Checked 0.3 further out from the wall, so the position is reachable on
                        // the nav mesh and not clipped inside the wall.
                        if (humanoid.IsOnNavMesh(cornerPosition + targetNormal * InputsController.outWallTest))
                        {
                            float deltaDist;
                            if ((deltaDist = (groundHit.point - targetPoint).magnitude) < prevDeltaDist)
                            {
                                param.targetPosition = cornerPosition;
                                param.onAngle = true;
                                param.angleDirection = borderDir;
                                param.hideNormal = targetNormal;
                                return deltaDist;
                            }
                        }
                    }
                }
            }
        }
        return float.MaxValue;
    }


    /// <summary>
    /// For a vertical face, finds the far face of an obstacle thinner than 2 units. It takes the
    /// point on the collider bounds nearest a spot 2 units inside, starts 0.1 beyond it and casts
    /// back toward the clicked face. It accepts a vertical hit less than 2 from the clicked point.
    /// </summary>
    private bool SearchOpposedHide(RaycastHit targetRay, out RaycastHit opposedHit)
    {
        if (Mathf.Abs(targetRay.normal.y) < InputsController.normalThreshold)
        {
            Vector3 targetPoint = targetRay.collider.ClosestPointOnBounds(targetRay.point - targetRay.normal * 2f);
            Vector3 opposedDir = new Vector3(targetRay.point.x - targetPoint.x, 0, targetRay.point.z - targetPoint.z).normalized;
            if (Physics.Raycast(
                    targetPoint - opposedDir * 0.1f,
                    opposedDir,
                    out opposedHit,
                    2f,
                    decorsLayer)
                && Mathf.Abs(opposedHit.normal.y) < InputsController.normalThreshold
                && Vector3.Distance(targetRay.point, opposedHit.point) < 2f)
            {
                return true;
            }
        }
        opposedHit = new RaycastHit();
        return false;
    }

    /// <summary>
    /// Reports which side of the humanoid a wall sits on, within 0.51 at 0.1 above its feet: -1 for
    /// its left, 1 for its right, 0 for none. The left is checked first and wins when both touch.
    /// </summary>
    public float GetCoverDirection(HumanoidMove humanoid)
    {
        Vector3 origin = humanoid.transform.position + Vector3.up * 0.1f;
        if (Physics.Raycast(origin, -humanoid.transform.right, out RaycastHit hit, InputsController.coverWallDistMax, visuLayer))
        {
            return -1;
        }

        if (Physics.Raycast(origin, humanoid.transform.right, out hit, InputsController.coverWallDistMax, visuLayer))
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// True when a wall between the humanoid and pnjPosition shields it from a view along
    /// viewDirection. Only world X and Z are tested, each as one axis direction, and offsets within
    /// 0.1 on an axis skip it. A standing humanoid is tested 0.8 higher than a crouching one.
    /// </summary>
    public bool IsHide(HumanoidMove humanoid, Vector3 pnjPosition, Vector3 viewDirection)
    {
        Vector3 origin = humanoid.transform.position + Vector3.up * 0.1f;
        Vector3 directionViectorPnj = pnjPosition - humanoid.transform.position;
        float threshold = 0.1f;
        if (!humanoid.IsDown())
        {
            origin += Vector3.up * InputsController.playerSizeMin;
        }
        // A shielding wall on the X side returns at once; a miss there still lets the Z side
        // decide.
        if (directionViectorPnj.x > threshold)
        {
            if (this.CheckHide(origin, Vector3.right, viewDirection))
                return true;
        }
        else if (directionViectorPnj.x < -threshold)
        {
            if (this.CheckHide(origin, Vector3.left, viewDirection))
                return true;
        }

        if (directionViectorPnj.z > threshold)
        {
            return this.CheckHide(origin, Vector3.forward, viewDirection);
        }
        else if (directionViectorPnj.z < -threshold)
        {
            return this.CheckHide(origin, Vector3.back, viewDirection);
        }
        return false;
    }

    /// <summary>
    /// Wall within 0.6375 (0.51 × 1.25) in that direction, and the view must come from the other
    /// side (more than 100 apart). Example: wall toward +X, viewDirection pointing -X gives 180, so
    /// hidden.
    /// </summary>
    private bool CheckHide(Vector3 coverPosition, Vector3 direction, Vector3 viewDirection)
    {
        return Physics.Raycast(coverPosition, direction, out RaycastHit hit, InputsController.coverWallDistMax * 1.25f, visuLayer)
            && Utils.Angle2D(direction, viewDirection) > 100f;
    }

    /// <summary>
    /// True means the cursor is hidden; only SetCursorOff and the constructor write it.
    /// </summary>
    [NonSerialized] private bool cursorOff;

    // MAIN MENU -> EST EN PRIORITE, DONC SI ON A LE MAIN MENU JE NE CHECK MEME PAS LES AUTRES CHOSES
    // MENUS -> ILS ONT LA MEME PRIORITE MAIS PAS LE MEME COMPORTEMENT, DONC ILS SONT SEPARES
    // COMPORTEMENT IN GAME -> UN PEU LONG MAIS STRUCTURÉ
    protected void CheckShortcuts(bool cursorOff)
    {
        GameController gameController = GameController.GetInstance();
        UIController iuController = gameController.GetUIController();
        Journal journal = gameController.GetJournal();
        Inventory inventory = gameController.GetInventory();
        PlayerController playerController = gameController.GetPlayerController();

        // ------------
        // UI
        // ------------
        
        // MAIN MENU EN PREMIER
        if (iuController.mainMenu.gameObject.activeSelf)
        {
            // While the main menu is shown, nothing below is checked, whether or not a key acted.
            if ((this.IsShortcutEscape() || this.IsShortcutPause()) && !iuController.mainMenu.IsOnAnimation())
            {
                iuController.mainMenu.GoToPreviousMenu();
                return;
            }
        }
        else if (iuController.annotationUI.IsOpen())
        {
            if (IsShortcutEscape())
            {
                gameController.PlayGlobalSound("Play_generic_annul");
                iuController.annotationUI.Hide();
                OnShortcuts();
                return;
            }
            // On pads the pause button also validates the annotation; with the mouse only the
            // validate shortcut does.
            if (IsShortcutValid() || GetControllerType() != ControllerType.MOUSE && IsShortcutPause())
            {
                gameController.PlayGlobalSound("Play_generic_valid");
                iuController.annotationUI.Valid();
                OnShortcuts();
                return;
            }
        }
        else if (iuController.statUI.IsOpen())
        {
            if (IsShortcutEscape())
            {
                gameController.PlayGlobalSound("Play_generic_annul");
                iuController.statUI.Hide();
                OnShortcuts();
                return;
            }
        }
        else if (iuController.languageValidationUI.IsOpen())
        {
            if (IsShortcutEscape())
            {
                gameController.PlayGlobalSound("Play_generic_annul");
                gameController.GetUIController().languageValidationUI.Hide();
                OnShortcuts();
                return;
            }
        }
        else if (IsShortcutPause() && !gameController.GetCameraController().IsOnAnimation() && !gameController.GetUIController().cutoffUI.IsOnTransition()
            && (GetControllerType() != ControllerType.MOUSE || !gameController.GetPauseController().InPause())
            && (playerController == null || GetControllerType() != ControllerType.MOUSE || !playerController.GetHumanoid().GetCurrentSpot().CanBeEchapOnPC())
            || gameController.GetPlateformController().NeedForcePause())
        {
            // Pressing pause with journal or inventory open and the cursor hidden does nothing,
            // and also blocks the in-game checks below for this call.
            if (journal.IsClosed() && inventory.IsClosed() || !cursorOff)
            {
                gameController.uiController.mainMenu.ShowPause();
                OnShortcuts();
                return;
            }
        }

        // ------------
        // IN GAME
        // ------------
        else if (journal.IsClosed() && inventory.IsClosed())
        {
            if (playerController != null)
            {
                if (IsShortcutJournal())
                {
                    if (iuController.journalOpenUI.gameObject.activeSelf && !gameController.GetCameraController().IsOnAnimation() && !iuController.cutoffUI.IsOnTransition() && !iuController.terminalKeyboardsUI.IsOnAnimation())
                    {
                        OverableUI currentOverUI = GetOverUI();
                        // The hovered UI gets the first chance to handle the journal key; the
                        // journal opens here only if it declines.
                        if (currentOverUI == null || !currentOverUI.TryOpenJournal())
                        {
                            gameController.PlayGlobalSound("Play_journal_open");
                            journal.OpenJournal(true);
                        }
                        OnShortcuts();
                        return;
                    };
                }
                else if (IsShortcutInventory())
                {
                    if (!gameController.GetCameraController().IsOnAnimation() && !iuController.cutoffUI.IsOnTransition())
                    {
                        // Returns without OnShortcuts here, since TryOpenInventory calls it only
                        // when the inventory actually opens.
                        TryOpenInventory(GetCurrentItemReceiver());
                        return;
                    };
                }
                else
                {
                    if (!cursorOff)
                    {
                        if (IsShortcutEscape() || (GetControllerType() == ControllerType.MOUSE && IsShortcutPause()))
                        {
                            if (playerController.GetHumanoid().GetCurrentSpot().CanBeEscaped())
                            {
                                HumanoidMove humanoid = playerController.GetHumanoid();
                                AbstractSpot curSpot = humanoid.GetCurrentSpot();
                                // A follow spot is left by switching to a walk spot at the current
                                // position instead of calling Quit on it.
                                if (curSpot.GetSpotType(humanoid) == SpotType.FOLLOW)
                                {
                                    humanoid.ChangeSpot(new WalkSpot(humanoid.transform.position, humanoid), false);
                                }
                                else
                                {
                                    curSpot.Quit(humanoid);
                                    // GetType().Equals is an exact type match, so subclasses of
                                    // InteractionSpot, PNJGhost or WalkSpot do not take these
                                    // branches.
                                    if (curSpot.GetType().Equals(typeof(InteractionSpot)))
                                    {
                                        InteractionSpot interactionSpot = (InteractionSpot)curSpot;
                                        if (interactionSpot.GetInteractive().GetType().Equals(typeof(PNJGhost)))
                                        {
                                            ((PNJGhost)interactionSpot.GetInteractive()).ForceQuit();
                                        }
                                    }
                                    else if (curSpot.GetType().Equals(typeof(WalkSpot)))
                                    {
                                        // The second Stop argument is true only for a pad user who
                                        // is moving while crouched.
                                        humanoid.Stop(false, humanoid.IsMoving() && humanoid.IsDown() && GetControllerType() != ControllerType.MOUSE);
                                    }
                                }
                                OnShortcuts();
                                return;
                            }
                        }
                    }

                    // In the terminal view the terminal shortcuts replace the in-game ones for
                    // this call.
                    if (gameController.GetCameraController().GetColorEffect().IsTerminal() && iuController.GetTerminalUI().IsDisplayed())
                    {
                        CheckTerminalShortcuts();
                        return;
                    }

                    CheckInGameShortcuts();
                    return;
                }
            }
        }

        // ------------
        // INVENTAIRES
        // ------------
        else if (journal.IsOpened() && !cursorOff)
        {
            if (IsShortcutJournal() || IsShortcutEscape())
            {
                gameController.PlayGlobalSound("Play_journal_close");
                journal.Close();
                OnShortcuts();
                return;
            }
            else if (IsShortcutPrev())
            {
                // Prev and next only consume the key when a page really turned. Otherwise the
                // method ends, and tab shortcuts are not checked for that press.
                if (journal.TurnPagePrev())
                {
                    OnShortcuts();
                    return;
                }
            }
            else if (IsShortcutNext())
            {
                if (journal.TurnPageNext())
                {
                    OnShortcuts();
                    return;
                }
            }
            else
            {
                CheckJournalOngletShortcuts(journal);
                return;
            }
        }
        else if (inventory.IsOpened() && !cursorOff)
        {
            // Prev and next only browse items when several are shown; with one item those keys
            // fall to the item-use shortcuts.
            bool showingMultiItem = inventory.HasSeveralItems();

            if (IsShortcutEscape() || IsShortcutInventory())
            {
                gameController.PlayGlobalSound("Play_inventory_close");
                inventory.Close();
                OnShortcuts();
                return;
            }
            else if (showingMultiItem && IsShortcutPrev())
            {
                inventory.PrevItem();
                OnShortcuts();
                return;
            }
            else if (showingMultiItem && IsShortcutNext())
            {
                inventory.NextItem();
                OnShortcuts();
                return;
            }
            else
            {
                CheckUseItemShortcuts(inventory);
                return;
            }
        }
    }

    /// <summary>
    /// Opens the inventory with ItemType.CELLAR_KEY and the given receiver when allowed and no
    /// camera animation runs, and returns true. If not, and a close zoom is shown with a receiver
    /// that asks for it, the missing-object sound plays. A null receiver never plays it.
    /// </summary>
    public bool TryOpenInventory(ItemReceiver itemReceiver)
    {
        GameController gameController = GameController.GetInstance();
        UIController iuController = gameController.GetUIController();
        if (iuController.inventoryUI.itemManager.CanOpenInventory() && !gameController.GetCameraController().IsOnAnimation())
        {
            gameController.GetInventory().Open(ItemType.CELLAR_KEY, itemReceiver);
            OnShortcuts();
            return true;
        }
        if (iuController.closeZoomUI.IsOnZoom() && itemReceiver != null && itemReceiver.PlayItemErrorSound())
        {
            gameController.PlayGlobalSound("Play_player_missingObject");
        }
        return false;
    }

    /// <summary>
    /// Returns the Decors bitmask, not a layer index.
    /// </summary>
    public int GetDecorsLayer()
    {
        return decorsLayer;
    }

    #region VIBRATION
    public abstract float GetRightAxisY();
    #endregion VIBRATION

    #region CONTROLLER_IMAGES
    public abstract int GetControllerImageId();
    #endregion CONTROLLER_IMAGES

    #region ANNOTATION_FULL_VERSION_SHORTCUTS
    public abstract bool IsShortcutFullVersion();
    #endregion ANNOTATION_FULL_VERSION_SHORTCUTS

    #region TUTORIAL_TOOLTIP_RAPPEL
    public abstract bool DisplayRappelToolTip();
    #endregion TUTORIAL_TOOLTIP_RAPPEL
}
