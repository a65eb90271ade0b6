/*
 * Holds the runtime state and per-frame logic of one game area, and drives every object registered
 * under it. Start registers the area with the PlaceController. Scan fills the child lists and the
 * ids of areas reached through interactives and portals. TryInit builds everything once: it
 * restores saved interactive states, splits PNJs from other interactives, initialises children and
 * then deactivates the area; when the platform allows async loading, each call also requests the
 * linked areas. After that, PhysicLoop, Loop and LateLoop step the children, Resume applies the
 * area's camera effects and resumes its children, and Hide stops and deactivates them. The lists
 * and the follow queue are created only in TryInit, so it has to run before any of the other entry
 * points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering.PostProcessing;
using System;

public class Place : MonoBehaviour {
    public Place.CameraSpeed cameraSpeed;
    public float additionalPlayerSpeedRate = 0;
    public bool hidePlayerShadow = false;
    /// <summary>
    /// Base switch for covering; CanCover returns computedCanCover, which RefreshCanCover derives
    /// from this flag, coverConditions and the detection halo.
    /// </summary>
    public bool canCover = false;
    public bool skipGameOver = false;

    public bool blockHideSpots;
    public AbstractInteractiveState.OperatedOperation[] coverConditions = null;
    public bool allowUseOnAttack = false;

    /// <summary>
    /// Upper bound on queued follow updates handled per PhysicLoop call; 0 or a negative value is
    /// treated as 1.
    /// </summary>
    public int nbSpotToFollowMax;
    public Light placeLight;
    public Light backGroundLight;
    public Light[] additionnalLights;

    public Canvas decorsCanvas;
    public LevelColorType levelColorType;
    public Material edgeDetectMaterial;
    public int skyboxId = 0;
    public Vector2 skyboxOffset;
    public Vector2 skyboxScale;
    public Transform[] cameraFollowers;
    public WindConfig wind;

    public int reverbLevel = 0;
    public AmbianceSoundType ambianceSound;
    public Place.SpecificAmbiance[] playerSpecificAmbiances;
    public Place.MusicLoop[] musicLoops;
    public FloorSoundType defaultFloorSound;
    public Place.SpecificFloorSound[] specificFloorSounds;
    public Portal.PortalActionInteractiveState[] interactiveToForce;

    public Place.SpecificAnimation[] playerSpecificAnimations;
    /// <summary>
    /// Every condition must hold for the player head to be displayed; a null array means it is
    /// always displayed.
    /// </summary>
    public AbstractInteractiveState.OperatedOperation[] displayPlayerHeadCondition = null;
    /// <summary>
    /// Normalised into camDirection in Start; while keepRefreshPadDirection is set, Loop recomputes
    /// camDirection from the live camera every frame instead.
    /// </summary>
    public Vector2 coverPadDirection;
    public bool keepRefreshPadDirection;
    /// <summary>
    /// Picks which camera axis gives camDirection: up for a top-down view, forward otherwise.
    /// </summary>
    public bool topDownView;
    public PadLookRune[] padLookRunes;

    public Place.PlaceQuality mediumQuality;
    public Place.PlaceQuality lowQuality;
    public Place.PlaceQuality gen8Quality;

    public bool simu;
    public int pulseLevel;

    /// <summary>
    /// These lists are filled by Scan(this) and iterated by the loops, Resume and Hide; TryInit
    /// uses each entry's index in allInteractives.values as its key into the save data.
    /// </summary>
    public UniqueSortList<AbstractOperated> allOperateds;
    public UniqueSortList<AbstractStatefullInteractive> allInteractives;
    public UniqueSortList<Portal> portals;
    public UniqueSortList<ZoneCamera> zones;
    public UniqueSortList<AbstractDecorsAnimation> decorsAnimations;
    public UniqueSortList<AbstractLoopSound> loopSounds;
    public UniqueSortList<AbstractPuzzle> puzzles;

    /// <summary>
    /// placeToLoads holds only areas found through interactives; placeToKeepAlive holds those same
    /// ids plus the destinations of non-respawn portals and their reset portals.
    /// </summary>
    public PlaceId[] placeToLoads;
    public PlaceId[] placeToKeepAlive;
    public DecorsOptimizer decorsOptimizer;
    public RadarFlag[] radarFlags;
    public Place.ShadowCasterBaking[] shadowCastersBaking;


    /// <summary>
    /// Guards TryInit so that the one-time setup runs once.
    /// </summary>
    private bool isInit = false;
    /// <summary>
    /// PNJs of exact type PNJ go here; all other interactives go to otherInteractives, and each
    /// list has its own loop, resume and camera handling.
    /// </summary>
    private List<PNJ> pnjs;
    private List<AbstractInteractive> otherInteractives;
    /// <summary>
    /// RemovePNJ only queues here and Loop applies the removals before enumerating pnjs, so a
    /// removal requested while pnjs is being enumerated cannot invalidate that enumeration.
    /// </summary>
    private List<PNJ> pnjsToRemove;
    /// <summary>
    /// Set by SetOnCatch and cleared by Resume; while true, CanCatchPlayer returns false.
    /// </summary>
    private bool onCatch;
    /// <summary>
    /// Phase of the wind cycle in [0, 1), used to sample the wind curves.
    /// </summary>
    private float placeTime;
    /// <summary>
    /// Accumulated wind clock pushed to shaders as _WindTime; it never wraps.
    /// </summary>
    private float windTime = 0;
    private AbstractCinematic cinematic;
    private LevelColors levelColors;
    private bool isOnAction;
    private float windRate;
    private Vector2 camDirection;
    /// <summary>
    /// Pending follow or destination updates, at most one per humanoid because AddSpotToUpdate
    /// merges duplicates.
    /// </summary>
    private Queue<FollowUpdater> followSpotToUpdate;
    private bool computedCanCover;

    private StatelessActionInteractive[] statelessActionInteractives;
    private PNJGhost[] ghosts;
    private AsbtractHideFlag[] coverFlags;

    /// <summary>
    /// isInit is cleared here, so TryInit does its full setup after Start even if the field was
    /// serialised as true.
    /// </summary>
    public void Start() {
        isInit = false;
        FindObjectOfType<PlaceController>().RegisterPlace(this);
        camDirection = coverPadDirection.normalized;
    }

    /// <summary>
    /// Builds placeToLoads and placeToKeepAlive from a single set, then rescans every child list.
    /// </summary>
    public void Scan(PlaceId placeId) {
        HashSet<PlaceId> placeToLoad = new HashSet<PlaceId>();
        int i = 0;
        foreach (AbstractStatefullInteractive interactive in allInteractives) {
            interactive.SearchPlaceToLoad(placeToLoad);
        }
        // Keeps an area from listing itself as an area to load.
        placeToLoad.Remove(placeId);
        placeToLoads = new PlaceId[placeToLoad.Count];
        foreach (PlaceId newPlaceId in placeToLoad) {
            placeToLoads[i] = newPlaceId;
            ++i;
        }

        // The portal destinations go into the same set after placeToLoads has been copied out,
        // which is why placeToKeepAlive is a superset of placeToLoads.
        foreach (Portal portal in portals) {
            if (portal != null && !portal.respanwPortal) {
                foreach (PortalLoader portalLoader in portal.GetAllLinkedPortalLoaders()) {
                    PlaceId newPlaceId = new PlaceId(portalLoader.level, portalLoader.placeId);
                    if (!newPlaceId.Equals(placeId)) {
                        placeToLoad.Add(newPlaceId);
                    }
                    // Reset portals are read inside the loop over linked loaders, so a portal that
                    // has no linked loaders adds none of its reset destinations here.
                    if (portal.resetPortals != null) {
                        foreach (Portal.ResetPortal resetPortal in portal.resetPortals) {
                            newPlaceId = new PlaceId(resetPortal.resetPortalLoader.level, resetPortal.resetPortalLoader.placeId);
                            if (!newPlaceId.Equals(placeId)) {
                                placeToLoad.Add(newPlaceId);
                            }
                        }
                    }
                }
            }
        }
        placeToKeepAlive = new PlaceId[placeToLoad.Count];
        i = 0;
        foreach (PlaceId newPlaceId in placeToLoad) {
            placeToKeepAlive[i] = newPlaceId;
            ++i;
        }

        zones.Scan(this);
        allOperateds.Scan(this);
        allInteractives.Scan(this);
        portals.Scan(this);
        decorsAnimations.Scan(this);
        loopSounds.Scan(this);
        puzzles.Scan(this);
        radarFlags = GetComponentsInChildren<RadarFlag>();
    }

    /// <summary>
    /// The first call does the full setup; every call, including later ones, requests the linked
    /// areas when async loading is allowed, and initPlaceToLoad also initialises the areas in
    /// placeToLoads.
    /// </summary>
    public void TryInit(bool initPlaceToLoad) {
        GameController gameController = GameController.GetInstance();
        PlaceController pc = gameController.GetPlaceController();

        if (!isInit) {
            PlaceData pcs;
            // The type test is exact, so only a TitleScreen instance and not a subclass of it
            // skips the save data.
            if (GetType().Equals(typeof(TitleScreen))) {
                pcs = null;
            } else {
                pcs = pc.GetGameSave().GetPlaceData(this);
            }
            // Created here and nowhere else; PhysicLoop, AddSpotToUpdate and Resume dereference
            // it.
            followSpotToUpdate = new Queue<FollowUpdater>();
            computedCanCover = false;

            statelessActionInteractives = GetComponentsInChildren<StatelessActionInteractive>();
            ghosts = GetComponentsInChildren<PNJGhost>();
            coverFlags = GetComponentsInChildren<AsbtractHideFlag>();

            // The area is activated for the child Init calls, and the Hide at the end deactivates
            // it again.
            gameObject.SetActive(true);

            DisplayLights(true);
            cinematic = GetComponent<AbstractCinematic>();

            if (decorsCanvas != null) {
                decorsCanvas.gameObject.SetActive(true);
                decorsCanvas.worldCamera = gameController.GetCameraController().GetCamera();
            }

            // levelColors feeds DecorsSprite.Init below and the camera effects in Resume.
            levelColors = pc.levelDefinition.GetPlaceColors(this);
            foreach (AbstractOperated operated in allOperateds) {
                operated.Init();
                operated.InitSound();
            }
            pnjs = new List<PNJ>();
            otherInteractives = new List<AbstractInteractive>();
            pnjsToRemove = new List<PNJ>();
            // The loop index is the save key: HasSaveState, GetState and
            // InteractiveHasBeenFlagUsed are all looked up by i, so reordering
            // allInteractives.values changes which saved state each interactive receives.
            for (int i = 0; i < allInteractives.values.Length; i++) {
                AbstractInteractive interactive = allInteractives.values[i];
                if (interactive != null) {
                    interactive.Init();
                    if (pcs != null) {
                        if (pcs.HasSaveState(i)) {
                            interactive.ForceState(pcs.GetState(i), false);
                        }
                        if (pcs.InteractiveHasBeenFlagUsed(i)) {
                            interactive.FlagHasBeenUsed();
                        }
                    }
                    // The type comparison is exact, so subclasses of PNJ land in
                    // otherInteractives; exact PNJs also get no InitSound call here.
                    if (interactive.GetType() == typeof(PNJ)) {
                        pnjs.Add((PNJ)interactive);
                    } else {
                        otherInteractives.Add(interactive);
                        interactive.InitSound();
                    }
                }
            }
            for (int i = 0; i < portals.values.Length; i++) {
                Portal portal = portals.values[i];
                if (portal != null) {
                    portal.Init();
                }
            }
            foreach (AbstractDecorsAnimation decorsAnimation in decorsAnimations) {
                decorsAnimation.Init();
            }
            foreach (AbstractLoopSound loopSound in loopSounds) {
                loopSound.Init();
            }
            foreach (ZoneCamera zoneCamera in zones) {
                zoneCamera.Init();
            }
            foreach (PadLookRune padLookRune in padLookRunes) {
                padLookRune.Init();
            }
            foreach (DecorsSprite decorsSprite in GetComponentsInChildren<DecorsSprite>()) {
                decorsSprite.Init(levelColors);
            }
            foreach (AsbtractHideFlag coverFlag in coverFlags) {
                coverFlag.Init();
            }
            // With baking allowed each renderer takes its final cast flag and visibility; without
            // it the renderer takes back its initial cast flag and stays enabled. For example,
            // initialShadowCast true with shadowCastFinal false and displayMeshesFinal false gives
            // a hidden, non-casting renderer when baking is allowed, and a visible TwoSided caster
            // when it is not.
            if (shadowCastersBaking != null) {
                bool allowBaking = gameController.AllowBaking();
                for (int i = 0; i < shadowCastersBaking.Length; i++) {
                    ShadowCasterBaking shadowCasterBaking = shadowCastersBaking[i];
                    if (shadowCasterBaking.renderer != null) {
                        if (allowBaking) {
                            shadowCasterBaking.renderer.shadowCastingMode = shadowCasterBaking.shadowCastFinal ? UnityEngine.Rendering.ShadowCastingMode.TwoSided : UnityEngine.Rendering.ShadowCastingMode.Off;
                            shadowCasterBaking.renderer.enabled = shadowCasterBaking.displayMeshesFinal;
                        } else {
                            shadowCasterBaking.renderer.shadowCastingMode = shadowCasterBaking.initialShadowCast ? UnityEngine.Rendering.ShadowCastingMode.TwoSided : UnityEngine.Rendering.ShadowCastingMode.Off;
                            shadowCasterBaking.renderer.enabled = true;
                        }
                    }
                }
            }

            if (decorsOptimizer != null) {
                decorsOptimizer.Init();
            }

            placeTime = 0;
            windTime = 0;
            isInit = true;
            isOnAction = false;
            windRate = 0;
            // Leaves the freshly initialised area stopped and inactive.
            Hide();
        }

        // Requests each non-respawn portal's linked destinations and each portal's reset
        // destinations, respawn portals included.
        if (gameController.GetPlateformController().CanLoadPlaceAsync()) {
            foreach (Portal portal in portals.values) {
                if (portal != null) {
                    if (!portal.respanwPortal) {
                        foreach (PortalLoader portalLoader in portal.GetAllLinkedPortalLoaders()) {
                            pc.LoadPlace(portalLoader.level, portalLoader.placeId, true, false);
                        }
                    }
                    if (portal.resetPortals != null) {
                        foreach (Portal.ResetPortal resetPortal in portal.resetPortals) {
                            pc.LoadPlace(resetPortal.resetPortalLoader.level, resetPortal.resetPortalLoader.placeId, true, false);
                        }
                    }
                }
            }
            // The nested calls pass false, so initialisation spreads just one step through
            // placeToLoads; two areas that list each other cannot recurse without end.
            if (initPlaceToLoad) {

                foreach (PlaceId placeId in placeToLoads) {
                    Place place = pc.GetPlace(placeId);
                    if (place != null) {
                        place.TryInit(false);
                    }

                }
            }
        }
    }

    /// <summary>
    /// Steps the physics of interactives and operateds, then drains part of the follow queue.
    /// </summary>
    public void PhysicLoop() {
        foreach (AbstractStatefullInteractive interactive in allInteractives) {
            interactive.PhysicLoop();
        }
        foreach (AbstractOperated operated in allOperateds) {
            operated.PhysicLoop();
        }

        // Throttled drain. For example, with nbSpotToFollowMax 3 and five queued entries, three
        // are handled now and two wait for the next call; with nbSpotToFollowMax 0, one is
        // handled.
        for (int i = Mathf.Max(nbSpotToFollowMax, 1); i > 0 && followSpotToUpdate.Count > 0; i--) {
            FollowUpdater followUpdater = followSpotToUpdate.Dequeue();
            // Without a leader only a current spot of exact type WalkSpot gets its destination
            // updated; for any other spot the dequeued request is dropped.
            if (followUpdater.leader == null) {
                AbstractSpot spot = followUpdater.humanoid.GetCurrentSpot();
                if (spot.GetType().Equals(typeof(WalkSpot))) {
                    ((WalkSpot)spot).UpdateDestination(followUpdater.humanoid, followUpdater.target);
                }
            } else {
                followUpdater.humanoid.Follow(followUpdater.target, followUpdater.leader.GetLeaderHumanoid(), true);
            }
        }
    }

    /// <summary>
    /// Queues a follow request or overwrites the pending one for the same humanoid, matched by
    /// instance id.
    /// </summary>
    public void AddSpotToUpdate(HumanoidMove newHumanoid, Vector3 newTarget, PNJ newLeader) {
        bool updaterFound = false;
        // FollowUpdater is a reference type, so writing to the entry inside the foreach updates
        // the queued object and keeps its place in the queue.
        foreach (FollowUpdater followUpdater in followSpotToUpdate) {
            if (followUpdater.humanoid.GetInstanceID() == newHumanoid.GetInstanceID()) {
                followUpdater.target = newTarget;
                followUpdater.leader = newLeader;
                updaterFound = true;
                break;
            }
        }
        if (!updaterFound) {
            followSpotToUpdate.Enqueue(new FollowUpdater(newHumanoid, newTarget, newLeader));
        }
    }

    public void LateLoop() {
        foreach (AbstractOperated interactive in allOperateds) {
            interactive.LateLoop();
        }
        foreach (PNJGhost ghost in ghosts) {
            ghost.LateLoop();
        }
    }

    /// <summary>
    /// Per-frame update of every child, the pad direction, the cover state and the global wind
    /// shader values.
    /// </summary>
    public void Loop() {
        foreach (PNJ pnj in pnjsToRemove) {
            pnjs.Remove(pnj);
        }
        pnjsToRemove.Clear();

        foreach (PNJ pnj in pnjs) {
            pnj.Loop();
        }
        foreach (AbstractInteractive otherInteractive in otherInteractives) {
            otherInteractive.Loop();
        }

        // Recomputed every frame: true when at least one operated reports being on action.
        isOnAction = false;
        foreach (AbstractOperated operated in allOperateds) {
            operated.Loop();
            if (operated.IsOnAction()) {
                isOnAction = true;
            }
        }
        foreach (Portal portal in portals) {
            portal.Loop();
        }
        foreach (AbstractDecorsAnimation decorsAnimation in decorsAnimations) {
            decorsAnimation.Loop();
        }
        foreach (AbstractLoopSound loopSound in loopSounds) {
            loopSound.Loop();
        }

        if (keepRefreshPadDirection) {
            if (topDownView) {
                camDirection = Utils.To2D(GameController.GetInstance().GetCameraController().GetCamera().transform.up).normalized;
            } else {
                camDirection = Utils.To2D(GameController.GetInstance().GetCameraController().GetCamera().transform.forward).normalized;
            }
        }

        RefreshCanCover();

        // Advances the phase by a fraction of the cycle and wraps it. For example, loopTime 20 and
        // deltaTime 0.02 add 0.001 per frame, so the phase wraps back to 0 after 1000 frames.
        placeTime += Time.deltaTime / wind.loopTime;
        placeTime %= 1;

        // The speed curve sampled at the phase scales how fast windTime runs, so the wind speeds
        // up and slows down within each cycle.
        windTime += Time.deltaTime * wind.windSpeedCurve.Evaluate(placeTime) * wind.windSpeedRate;
        // Hands shaders the same clock at rates of 1/20, 1, 2 and 3.
        Shader.SetGlobalVector("_WindTime", new Vector4(windTime / 20, windTime, windTime * 2, windTime * 3));
        windRate = wind.windForceCurve.Evaluate(placeTime) * wind.windForceRate;
        Shader.SetGlobalFloat("_WindForceRate", windRate);
    }

    public float GetWindRate() {
        return windRate;
    }

    /// <summary>
    /// Resumes all children and applies this area's edge material, skybox, colours and bloom map to
    /// the camera.
    /// </summary>
    public void Resume() {
        GameController gameController = GameController.GetInstance();
        PlayerController pc = gameController.GetPlayerController();
        CameraController cc = gameController.GetCameraController();
        gameController.GetUIController().UnAssignUIs();
        // Drops follow requests queued before the resume, so none of them run after it.
        followSpotToUpdate.Clear();

        // The player controller can be null, hence the checks around the player humanoid here and
        // at the end.
        if (pc != null) {
            // Door layers are reset before any operated or PNJ Resume runs.
            pc.GetHumanoid().ResetDoorLayer();
        }
        foreach (PNJ pnj in pnjs) {
            pnj.ResetDoorLayer();
        }
        foreach (AbstractOperated operated in allOperateds) {
            operated.Resume();
        }
        foreach (PNJ pnj in pnjs) {
            pnj.Resume();
        }
        foreach (AbstractInteractive otherInteractive in otherInteractives) {
            otherInteractive.Resume();
        }
        foreach (Portal portal in portals) {
            portal.Resume();
        }
        foreach (AbstractDecorsAnimation decorsAnimation in decorsAnimations) {
            decorsAnimation.Resume();
        }
        foreach (PadLookRune padLookRune in padLookRunes) {
            padLookRune.Resume();
        }
        foreach (AbstractLoopSound loopSound in loopSounds) {
            loopSound.Play();
        }

        cc.GetEdgeDetectEffect().SetEdgeDetectMaterial(edgeDetectMaterial);
        ColorEffect colorEffect = cc.GetColorEffect();
        colorEffect.skyboxTexture = GetSkybox();
        colorEffect.skyboxScale = skyboxScale;
        colorEffect.skyboxOffset = skyboxOffset;
        colorEffect.levelColors = levelColors;
        cc.GetBloom().colorMap = levelColors.colorMap;
        // Clearing onCatch lets CanCatchPlayer succeed again.
        onCatch = false;
        RefreshCanCover();
        if (pc != null) {
            pc.GetHumanoid().ForceAnimatorType(GetPlayerSpecificAnimation());
        }
    }

    /// <summary>
    /// While the halo is on attack and canCover is set, covering is allowed whatever
    /// coverConditions say; otherwise canCover must be set and every condition must hold. For
    /// example, when canCover is false the result is false regardless of conditions.
    /// </summary>
    private void RefreshCanCover() {
        if (canCover && GameController.GetInstance().GetUIController().detectionHaloUI.IsOnAttack()) {
            computedCanCover = true;
            return;
        } else {
            computedCanCover = canCover;
            if (coverConditions != null) {
                foreach (AbstractInteractiveState.OperatedOperation condition in coverConditions) {
                    if (!condition.IsValid()) {
                        computedCanCover = false;
                        break;
                    }
                }
            }
        }
    }

    public Texture GetSkybox() {
        return levelColors.GetSkybox(skyboxId);
    }

    /// <summary>
    /// Returns the animation of the first entry whose conditions all hold, so entry order sets
    /// priority; an entry with an empty conditions array always matches; DEFAULT when nothing
    /// matches.
    /// </summary>
    public HumanoidAnimatorType GetPlayerSpecificAnimation() {
        if (playerSpecificAnimations != null) {
            foreach (SpecificAnimation specificAnimation in playerSpecificAnimations) {
                bool validCondition = true;
                foreach (AbstractInteractiveState.OperatedOperation condition in specificAnimation.conditions) {
                    if (!condition.IsValid()) {
                        validCondition = false;
                        break;
                    }
                }
                if (validCondition) {
                    return specificAnimation.specificAnimation;
                }
            }
        }
        return HumanoidAnimatorType.DEFAULT;
    }

    public bool DisplayPlayerHead() {
        if(displayPlayerHeadCondition != null) {
            foreach (AbstractInteractiveState.OperatedOperation condition in displayPlayerHeadCondition) {
                if (!condition.IsValid()) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Stops the loop sounds, hides other interactives and portals, then deactivates the object;
    /// PNJs get no Hide call and only go inactive with the object.
    /// </summary>
    public void Hide() {
        foreach (AbstractLoopSound loopSound in loopSounds) {
            loopSound.Stop();
        }
        foreach (AbstractInteractive otherInteractive in otherInteractives) {
            otherInteractive.Hide();
        }
        foreach (Portal portal in portals) {
            portal.Hide();
        }

        gameObject.SetActive(false);
    }

    public void AddPNJ(PNJ pnj) {
        pnjs.Add(pnj);
    }

    /// <summary>
    /// Deferred: the PNJ keeps looping until the start of the next Loop call.
    /// </summary>
    public void RemovePNJ(PNJ pnj) {
        pnjsToRemove.Add(pnj);
    }

    public List<PNJ> GetPnjs() {
        return pnjs;
    }

    /// <summary>
    /// Snaps the position to the nearest NavMesh point with no distance limit, then matches the
    /// area mask of that point against portal doors.
    /// </summary>
    public Portal SearchPortalTarget(Vector3 targetPosition) {
        NavMeshHit navMeshHit;
        if (NavMesh.SamplePosition(targetPosition, out navMeshHit, float.MaxValue, NavMesh.AllAreas)) {
            return SearchPortalTarget(navMeshHit.mask);
        } else {
            return null;
        }
    }

    /// <summary>
    /// Needs an exact mask match: a door with doorLayerId 3 matches only mask 8 (1 &lt;&lt; 3), not
    /// a mask that has bit 3 set along with other bits.
    /// </summary>
    public Portal SearchPortalTarget(int doorLayer) {
        foreach (Portal portal in portals) {
            if (portal.door != null && 1 << portal.door.doorLayerId == doorLayer) {
                return portal;
            }
        }
        return null;
    }

    public void OnChangeCamera(AbstractZoneCamera newCamera) {
        foreach (PNJ pnj in pnjs) {
            pnj.OnChangeCamera(newCamera);
        }
        foreach (AbstractInteractive modifying in otherInteractives) {
            modifying.OnChangeCamera(newCamera);
        }
    }
    
    public void LaunchPNJAttack() {
        foreach (Portal portal in portals) {
            portal.LaunchPNJAttack();
        }
    }

    /// <summary>
    /// A catch is possible when none is in progress, the player is not on an unfinished PortalSpot
    /// and the player humanoid has no anchor.
    /// </summary>
    public bool CanCatchPlayer() {
        HumanoidMove humanoid = GameController.GetInstance().GetPlayerController().GetHumanoid();
        AbstractSpot currentSpot = humanoid.GetCurrentSpot();
        if (!onCatch && (!currentSpot.GetType().Equals(typeof(PortalSpot)) || currentSpot.IsFinish())) {
            return !humanoid.HasAnchor();
        }
        return false;
    }

    public void SetOnCatch() {
        onCatch = true;
    }

    /// <summary>
    /// The first entry whose door matches and whose conditions all hold wins; a null door matches
    /// any area, a null conditions array counts as passing, and defaultFloorSound is the fallback.
    /// </summary>
    public FloorSoundType GetPlaceFloorSound(HumanoidMove humanoid) {
        int currentDoorLayer = humanoid.GetCurrentAreaMask();
        foreach (SpecificFloorSound specificFloorSound in specificFloorSounds) {
            // Same exact single-bit comparison as SearchPortalTarget(int): the humanoid's current
            // area mask must equal the door's layer bit.
            bool validSound = specificFloorSound.specificDoor == null || (1 << specificFloorSound.specificDoor.doorLayerId) == currentDoorLayer;
            if (validSound && specificFloorSound.conditions != null) {
                foreach (AbstractInteractiveState.OperatedOperation condition in specificFloorSound.conditions) {
                    if (!condition.IsValid()) {
                        validSound = false;
                        break;
                    }
                }
            }
            if (validSound) {
                return specificFloorSound.specificSound;
            }
        }
        return defaultFloorSound;
    }

    /// <summary>
    /// Checks operateds, then PNJs, then other interactives; the first one in a cinematic stops a
    /// moving humanoid that is not on a transition spot, may turn it toward the source, and ends
    /// the search with true.
    /// </summary>
    public bool IsCinematic(HumanoidMove humanoid) {
        foreach (AbstractOperated interactive in allOperateds) {
            if (interactive.IsCinematic()) {
                if (humanoid.IsMoving() && humanoid.GetCurrentSpot().GetSpotType(humanoid) != SpotType.TRANSITION) {
                    humanoid.Stop(humanoid.IsOnAngle(), humanoid.IsDown(), true);
                }
                // Operateds are looked at unconditionally; PNJs and other interactives only when
                // NeedLookOnCinematic is true.
                if (!humanoid.GetAnimator().IsOnAction()) {
                    humanoid.Look(interactive.transform);
                }
                return true;
            }
        }
        foreach (PNJ pnj in pnjs) {
            if (pnj.IsCinematic()) {
                if (humanoid.IsMoving() && humanoid.GetCurrentSpot().GetSpotType(humanoid) != SpotType.TRANSITION) {
                    humanoid.Stop(humanoid.IsOnAngle(), humanoid.IsDown(), true);
                }
                if (!humanoid.GetAnimator().IsOnAction() && pnj.NeedLookOnCinematic()) {
                    humanoid.Look(pnj.transform);
                }
                return true;
            }
        }
        foreach (AbstractInteractive otherInteractive in otherInteractives) {
            if (otherInteractive.IsCinematic()) {
                if (humanoid.IsMoving() && humanoid.GetCurrentSpot().GetSpotType(humanoid) != SpotType.TRANSITION) {
                    humanoid.Stop(humanoid.IsOnAngle(), humanoid.IsDown(), true);
                }
                if (!humanoid.GetAnimator().IsOnAction() && otherInteractive.NeedLookOnCinematic()) {
                    humanoid.Look(otherInteractive.transform);
                }
                return true;
            }
        }
        return false;
    }
    public AbstractCinematic GetCinematic() {
        return cinematic;
    }

    /// <summary>
    /// SetActive is called only for lights whose state differs from show; null entries are skipped.
    /// </summary>
    public void DisplayLights(bool show) {
        if(placeLight != null && placeLight.gameObject.activeSelf != show) {
            placeLight.gameObject.SetActive(show);
        }
        if (backGroundLight != null && backGroundLight.gameObject.activeSelf != show) {
            backGroundLight.gameObject.SetActive(show);
        }
        if (additionnalLights != null) {
            foreach (Light light in additionnalLights) {
                if(light != null && light.gameObject.activeSelf != show) {
                    light.gameObject.SetActive(show);
                }
            }
        }
    }

    public bool IsOnAction() {
        return isOnAction;
    }

    public bool CanCover() {
        return computedCanCover;
    }

    public bool IsInit() {
        return isInit;
    }

    /// <summary>
    /// The first entry whose conditions all hold wins, with ambianceSound as the fallback.
    /// </summary>
    public AmbianceSoundType GetAmbianceSound() {
        if(playerSpecificAmbiances != null) {
            foreach (SpecificAmbiance specificAmbiance in playerSpecificAmbiances) {
                bool validCondition = true;
                foreach (AbstractInteractiveState.OperatedOperation condition in specificAmbiance.conditions) {
                    if (!condition.IsValid()) {
                        validCondition = false;
                        break;
                    }
                }
                if (validCondition) {
                    return specificAmbiance.specificAmbiance;
                }
            }
        }
        return ambianceSound;
    }

    /// <summary>
    /// Priority order: interacting with a PNJGhost, then attack in a cover zone, then alert or
    /// attack in a cover zone, then the first musicLoops entry whose conditions all hold, then
    /// NONE.
    /// </summary>
    public MusicLoopType GetMusicLoop() {
        GameController gameController = GameController.GetInstance();
        DetectionHaloUI detectionHaloUI = gameController.GetUIController().detectionHaloUI;
        PlayerController playerController = gameController.GetPlayerController();
        bool coverZone = gameController.IsOnCoverZone();
        AbstractSpot currentSpot = playerController == null ? null : playerController.GetHumanoid().GetCurrentSpot();
        // The interactive's type test is exact, so only a PNJGhost itself selects REMINESCENCE.
        if (currentSpot != null
            && (currentSpot.GetType().Equals(typeof(InteractionSpot)) && ((InteractionSpot)currentSpot).GetInteractive().GetType().Equals(typeof(PNJGhost)))) {
            return MusicLoopType.REMINESCENCE;
        }
        // Attack is tested before alert-or-attack, so an attack in a cover zone never reaches
        // ALERTE_JAUNE.
        if (coverZone && detectionHaloUI.IsOnAttack()) {
            if(levelColorType == LevelColorType.FABRIQUE) {
                return MusicLoopType.GALERIE_3;
            }
            return MusicLoopType.ABBAYE_ROUGE;
        }
        if (coverZone && detectionHaloUI.IsOnAlertOrAttack()) {
            return MusicLoopType.ALERTE_JAUNE;
        }
        if (musicLoops != null) {
            foreach (MusicLoop musicLoop in musicLoops) {
                bool validCondition = true;
                foreach (AbstractInteractiveState.OperatedOperation condition in musicLoop.conditions) {
                    if (!condition.IsValid()) {
                        validCondition = false;
                        break;
                    }
                }
                if (validCondition) {
                    return musicLoop.musicLoop;
                }
            }
        }
        return MusicLoopType.NONE;
    }

    public Vector2 GetCamDirection() {
        return camDirection;
    }

    /// <summary>
    /// Rotates the up or forward axis by the camera rotation and keeps its normalised 2D projection
    /// as the pad direction.
    /// </summary>
    public void UpdateCamDirection(AbstractPlayerCamera playerCamera) {
        if (topDownView) {
            camDirection = Utils.To2D(playerCamera.GetCameraRotation() * Vector3.up).normalized;
        } else {
            camDirection = Utils.To2D(playerCamera.GetCameraRotation() * Vector3.forward).normalized;
        }
    }

    public StatelessActionInteractive[] GetStatelessActionInteractives() {
        return statelessActionInteractives;
    }

    public AsbtractHideFlag[] GetHideFlags() {
        return coverFlags;
    }

    [Serializable]
    public class CameraSpeed {
        private const float defaultCameraSpeedMax = 10;
        private const float defaultCameraAcceleration = 15;


        public float cameraSpeedMax;
        public float cameraAcceleration;

        /// <summary>
        /// 0 returns 10; any other value, negative ones included, is returned as it is.
        /// </summary>
        public float GetSpeedMax() {
            if (cameraSpeedMax == 0) {
                return defaultCameraSpeedMax;
            }
            return cameraSpeedMax;
        }

        /// <summary>
        /// 0 returns 15; any other value is returned as it is.
        /// </summary>
        public float GetAcceleration() {
            if (cameraAcceleration == 0) {
                return defaultCameraAcceleration;
            }
            return cameraAcceleration;
        }
    }

    [Serializable]
    public class SpecificAmbiance {
        public AmbianceSoundType specificAmbiance;
        public AbstractInteractiveState.OperatedOperation[] conditions;
    }

    [Serializable]
    public class MusicLoop {
        public MusicLoopType musicLoop;
        public AbstractInteractiveState.OperatedOperation[] conditions;
    }

    [Serializable]
    public class SpecificFloorSound {
        public FloorSoundType specificSound;
        public Door specificDoor;
        public AbstractInteractiveState.OperatedOperation[] conditions;
    }

    [Serializable]
    public class SpecificAnimation {
        public HumanoidAnimatorType specificAnimation;
        public AbstractInteractiveState.OperatedOperation[] conditions;
    }

    [Serializable]
    public class PlaceQuality {
        public SubpixelMorphologicalAntialiasing.Quality aaQuality;

        public ShadowResolution shadowResolution;

        public bool specificOnZoom;
        public SubpixelMorphologicalAntialiasing.Quality aaQualityZoom;
        public ShadowResolution shadowResolutionZoom;
    }

    [Serializable]
    public class ShadowCasterBaking {
        public MeshRenderer renderer;
        public bool initialShadowCast;
        public bool shadowCast;
        public bool shadowCastFinal;
        public bool displayMeshesFinal;

        /// <summary>
        /// Captures the renderer's current state. For example, a renderer casting shadows gives
        /// initialShadowCast, shadowCast and shadowCastFinal all true, and the mesh stays
        /// displayed.
        /// </summary>
        public ShadowCasterBaking(MeshRenderer newRenderer) {
            renderer = newRenderer;
            initialShadowCast = renderer.shadowCastingMode != UnityEngine.Rendering.ShadowCastingMode.Off;
            shadowCast = initialShadowCast;
            shadowCastFinal = initialShadowCast;
            displayMeshesFinal = true;
        }
    }

    /// <summary>
    /// Mutable queue entry: with a null leader it updates a walk destination, otherwise the
    /// humanoid follows the leader's humanoid.
    /// </summary>
    private class FollowUpdater {
        public HumanoidMove humanoid;
        public Vector3 target;
        public PNJ leader;

        public FollowUpdater(HumanoidMove newHumanoid, Vector3 newTarget, PNJ newLeader) {
            humanoid = newHumanoid;
            target = newTarget;
            leader = newLeader;
        }
    }
}
