/*
 * Runs the game's sound components and controllers against a recording AkSoundEngine, then reads
 * back what it holds: posted events and triggers as (name, GameObject) pairs, RTPC values keyed by
 * (name, GameObject or null), states, switches and registered objects. Each test begins from
 * World.Reset, a boot, or explicit clears of the lists it reads, so its assertions see only its
 * own calls. Sound<T> is the shared entry for the loop sounds, and Events reduces the recorded
 * events to names so that order and count can be compared exactly.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The sound calls that reach Wwise.</summary>
public class SoundTests
{
    /// <summary>
    /// Resets the shared world, then builds the component on a new GameObject and calls Init before
    /// returning. Test 34 shows that the sound's own object is registered with the engine by this
    /// point.
    /// </summary>
    private static T Sound<T>() where T : AbstractLoopSound
    {
        World.Reset();
        T sound = new GameObject(typeof(T).Name).AddComponent<T>();
        sound.Init();
        return sound;
    }

    private static string[] Events()
    {
        // Keeps post order, so Assert.Equal on the result checks both the sequence and that no
        // extra event was posted.
        return AkSoundEngine.postedEvents.Select(e => e.name).ToArray();
    }

    [Fact]
    public void EventLoopPlaysOnceUntilStoppedOnItsOwnSoundObject()
    {
        EventLoopSound sound = Sound<EventLoopSound>();
        sound.playSoundEvent = "Play_fire";
        sound.stopSoundEvent = "Stop_fire";
        // Playing twice and stopping twice checks both guards: a loop that is already playing
        // posts no second Play, and one that is already stopped posts no second Stop, so exactly
        // one of each is expected.
        sound.PlaySound();
        sound.PlaySound();
        sound.Stop();
        sound.Stop();
        Assert.Equal(new[] { "Play_fire", "Stop_fire" }, Events());
        // Loop sounds post on their own GameObject, not on the controller's global sound object.
        Assert.All(AkSoundEngine.postedEvents, e => Assert.Same(sound.gameObject, e.gameObject));
        Assert.Contains(sound.gameObject, AkSoundEngine.registeredObjects);
    }

    [Fact]
    public void ConditionLoopFollowsItsRootsSpeedAndStopsWhenItRests()
    {
        ConditionLoopSound sound = Sound<ConditionLoopSound>();
        sound.playSoundEvent = "Play_wheel";
        sound.stopSoundEvent = "Stop_wheel";
        sound.speedRPTC = "wheel_speed";
        sound.speedRate = 0.5f;
        sound.speedRoot = new GameObject("Wheel").transform;
        sound.Play();
        // The root moves 0.01 during a 0.1 s frame. With speedRate 0.5, Loop is expected to set
        // the speed RTPC on the sound's object to 5, compared to three decimal places.
        sound.speedRoot.position = new Vector3(0.01f, 0, 0);
        StandInEngine.Frame(0.1f);
        sound.Loop();
        Assert.Equal(5f, AkSoundEngine.rtpcValues[("wheel_speed", sound.gameObject)], 3);
        // This Loop runs with the root unmoved since the last one, and the expected list ends with
        // the stop event.
        sound.Loop();
        Assert.Equal(new[] { "Play_wheel", "Stop_wheel" }, Events());
    }

    [Fact]
    public void AnimationEventsPlayTheirSoundAndIgnoreAnUnknownId()
    {
        AnimationEventsSound sound = Sound<AnimationEventsSound>();
        sound.playSoundEvents = new[] { "Play_door_open", "Play_door_close" };
        // Ids index playSoundEvents from zero. Id 1 picks "Play_door_close", and id 2 is past the
        // two-entry array, so it posts nothing and throws nothing.
        sound.PlaySound(1);
        sound.PlaySound(2);
        // The foot event component shares the GameObject, so its step lands in the same recorded
        // list, after the door.
        AnimationFootEventSound foot = sound.gameObject.AddComponent<AnimationFootEventSound>();
        foot.playSoundEvent = "Play_guard_step";
        foot.FootStep();
        Assert.Equal(new[] { "Play_door_close", "Play_guard_step" }, Events());
    }

    [Fact]
    public void BlankNamesAndMissingObjectsNeverReachWwise()
    {
        World.Reset();
        GameObject gameObject = new GameObject("Sound");
        // A whitespace event name, a null GameObject, an empty RTPC name and a whitespace state
        // group are each dropped before reaching the engine.
        SoundUtils.PostEvent(" ", gameObject);
        SoundUtils.PostEvent("Play_bell", null);
        SoundUtils.SetRTPCValue("", 1, gameObject);
        SoundUtils.SetState(" ", "Menu");
        SoundUtils.SetGlobalRTPCValue("music_volume", 40);
        SoundUtils.SetState("Music", "Menu");
        Assert.Empty(AkSoundEngine.postedEvents);
        // A global RTPC is recorded under a null GameObject key.
        Assert.Equal(40f, AkSoundEngine.rtpcValues[("music_volume", null)]);
        // Single proves that the blank-group SetState added no state, leaving only the Music one.
        Assert.Equal("Menu", AkSoundEngine.states.Single().Value);
    }

    [Fact]
    public void HoverSoundsWithTheMouseAreThrottledButClicksAreNot()
    {
        GameController gameController = World.BootTitle();
        AkSoundEngine.postedEvents.Clear();
        // The true argument marks a mouse hover. The second hover in the same frame is dropped,
        // while both clicks pass. After a 0.2 s frame the next hover is accepted again, which
        // gives the expected order hover, click, click, hover.
        gameController.PlayGlobalSound(GlobalSoundEvent.MENU_OVER, true);
        gameController.PlayGlobalSound(GlobalSoundEvent.MENU_OVER, true);
        gameController.PlayGlobalSound(GlobalSoundEvent.MENU_CLIC);
        gameController.PlayGlobalSound(GlobalSoundEvent.MENU_CLIC);
        StandInEngine.Frame(0.2f);
        gameController.PlayGlobalSound(GlobalSoundEvent.MENU_OVER, true);
        Assert.Equal(new[] { "Play_menu_hover", "Play_menu_clic", "Play_menu_clic", "Play_menu_hover" }, Events());
        // Global sounds are posted on the controller's soundObject.
        Assert.All(AkSoundEngine.postedEvents, e => Assert.Same(gameController.soundObject, e.gameObject));
    }

    [Fact]
    public void TheTitleStartsItsAmbianceAndMusicAndStringersAreTriggered()
    {
        // All four lists are cleared before the boot, so only the title's own calls are seen.
        AkSoundEngine.postedEvents.Clear();
        AkSoundEngine.states.Clear();
        AkSoundEngine.switches.Clear();
        AkSoundEngine.postedTriggers.Clear();
        World.BootTitle();
        GameObject ambiance = World.placeController.gameObject;
        Assert.Equal("Cave", AkSoundEngine.states["Ambiances"]);
        // The ambiance and music system events are posted on the place controller's GameObject,
        // which is also the key for the Music switch.
        Assert.Contains(("Play_amb_lvl1", ambiance), AkSoundEngine.postedEvents);
        Assert.Contains(("Play_Music_System", ambiance), AkSoundEngine.postedEvents);
        Assert.Equal("Silence", AkSoundEngine.switches[("Music", ambiance)]);
        Assert.Equal(0f, AkSoundEngine.rtpcValues[("reverb_level", null)]);
        // A stringer is posted as a trigger, not an event. With the music switch at Silence,
        // TryPauseMusic posts no pause event here; after the place below sets a music loop, the
        // same call does post one.
        World.placeController.PlayStringer("Stringer_rune");
        World.placeController.TryPauseMusic();
        Assert.Equal(new[] { ("Stringer_rune", ambiance) }, AkSoundEngine.postedTriggers);
        Assert.DoesNotContain(AkSoundEngine.postedEvents, e => e.name == "Pause_Music_System");
        TitleScreen place = World.titleScreen;
        place.ambianceSound = AmbianceSoundType.FORT_INT_LARGE;
        place.reverbLevel = 3;
        // One music loop with an empty condition array, which the resumed place is expected to
        // select.
        place.musicLoops = new[] { new Place.MusicLoop { musicLoop = MusicLoopType.JARDIN_THEATRE, conditions = new AbstractInteractiveState.OperatedOperation[0] } };
        AkSoundEngine.postedEvents.Clear();
        // Resuming with a new ambiance stops the old ambiance event, plays the new one and
        // restarts the music system, then pause and resume each post once, in the order asserted
        // at 128.
        World.placeController.ResumePlace(place, null, false, true, false, place.cameraZone);
        World.placeController.TryPauseMusic();
        World.placeController.TryResumeMusic();
        Assert.Equal("Int_large", AkSoundEngine.states["Amb_lvl2"]);
        Assert.Equal(3f, AkSoundEngine.rtpcValues[("reverb_level", null)]);
        Assert.Equal("Jardin_theatre", AkSoundEngine.switches[("Music", ambiance)]);
        Assert.Equal(new[] { "Stop_amb_lvl1", "Play_amb_lvl2", "Stop_Music_System", "Play_Music_System", "Pause_Music_System", "Resume_Music_System" }, Events());
        // VOID maps to the Amb_lvl5 state group with the value "void".
        place.ambianceSound = AmbianceSoundType.VOID;
        World.placeController.ResumePlace(place, null, false, true, false, place.cameraZone);
        Assert.Equal("void", AkSoundEngine.states["Amb_lvl5"]);
        World.AssertNoException();
    }

    [Fact]
    public void APlacesLoopSoundsPlayOnResumeLoopWithItAndStopWhenItIsLeft()
    {
        GameController gameController = World.BootTitle();
        Place place = World.titleScreen;
        VolumeLoopSound water = World.Add<VolumeLoopSound>(place.gameObject);
        // As a global sound, the water loop posts on the controller's soundObject rather than on
        // the place's object.
        water.isGlobalSound = true;
        water.playSoundEvent = "Play_water";
        water.stopSoundEvent = "Stop_water";
        water.volumeRTPC = "water_volume";
        water.volume = 60;
        place.loopSounds.values = new AbstractLoopSound[] { water };
        AkSoundEngine.postedEvents.Clear();
        World.placeController.ResumePlace(place, null, false, true, false, World.titleScreen.cameraZone);
        // On resume the volume RTPC starts at 0 and reaches the configured 60 only after a frame.
        Assert.Equal(0f, AkSoundEngine.rtpcValues[("water_volume", gameController.soundObject)]);
        StandInEngine.Frame();
        Assert.Equal(60f, AkSoundEngine.rtpcValues[("water_volume", gameController.soundObject)]);
        // Resuming the same place again stops the loop and plays it anew, which gives Play, Stop,
        // Play.
        World.placeController.ResumePlace(place, null, false, true, false, World.titleScreen.cameraZone);
        Assert.Equal(new[] { ("Play_water", gameController.soundObject), ("Stop_water", gameController.soundObject), ("Play_water", gameController.soundObject) }, AkSoundEngine.postedEvents.Where(e => e.name.EndsWith("_water")));
        World.AssertNoException();
    }

    [Fact]
    public void FootStepsTakeThePlacesFloorAndGoSilentWhenHidden()
    {
        GameController gameController = World.NewGame();
        HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();
        humanoid.walkSpeed = 1.5f;
        humanoid.runSpeed = 3;
        humanoid.ResetSpeeds();
        HumanoidAnimator animator = humanoid.GetAnimator();
        // Entry 0 is the normal step and entry 1 the landing step.
        animator.footStepSound.footStepSoundEvents = new[] { "Play_fs_player", "Play_fs_player_land" };
        // The place's default floor sets the Material switch on the animator's object to "Wood".
        World.entry.defaultFloorSound = FloorSoundType.WOOD;
        StandInEngine.Frame();
        animator.FootStep();
        // After footstep id -1 the second FootStep posts nothing, so only one Play_fs event is
        // expected.
        animator.SetFootStepId(-1);
        StandInEngine.Frame(0.1f);
        animator.FootStep();
        World.AssertNoException();
        Assert.Equal("Wood", AkSoundEngine.switches[("Material", animator.gameObject)]);
        Assert.Equal(new[] { ("Play_fs_player", animator.gameObject) }, AkSoundEngine.postedEvents.Where(e => e.name.StartsWith("Play_fs")));
    }

    [Fact]
    public void TheLinkChimeSoundsOnlyForASolvedTerminal()
    {
        GameController gameController = World.NewGame();
        LinkSound link = new GameObject("Link").AddComponent<LinkSound>();
        link.terminals = new[] { link.gameObject.AddComponent<TerminalSolved>() };
        // Before terminal 0's end state is forced to 1 the chime stays silent. Afterwards index 0
        // plays it, and index 1 is past the one-terminal array, so it posts nothing.
        link.PlayLinkSound(0);
        gameController.uiController.GetTerminalUI().GetTerminalDefinition(0).endStateLoader.ForceState(1);
        link.PlayLinkSound(0);
        link.PlayLinkSound(1);
        World.AssertNoException();
        Assert.Equal(new[] { ("Play_end_godLink", link.gameObject) }, AkSoundEngine.postedEvents);
    }

    [Fact]
    public void TheNoiseRingFollowsAThrownObjectUntilItsAnimationEnds()
    {
        GameController gameController = World.BootTitle();
        // A fixed resolution and field of view make WorldToScreenPoint well defined. The target is
        // placed 5 units in front of the camera so that it is in view.
        Screen.SetResolution(1920, 1080, true);
        World.titleScreen.cameraZone.cameraFov = 40;
        SoundUI ring = gameController.uiController.soundUI;
        TargetInteractive target = new GameObject("Pot").AddComponent<TargetInteractive>();
        Camera camera = gameController.GetCameraController().GetCamera();
        target.transform.position = camera.transform.position + camera.transform.forward * 5;
        ring.LaunchSound(target);
        StandInEngine.Frame();
        Assert.True(ring.gameObject.activeSelf);
        Assert.True(ring.GetComponent<Animator>().GetBool("Sound"));
        // After a frame the ring sits at the screen point of the target's sound position.
        Assert.Equal(camera.WorldToScreenPoint(target.GetSoundPosition()), ring.transform.position);
        // EndAnimation hides the ring.
        ring.EndAnimation();
        Assert.False(ring.gameObject.activeSelf);
        World.AssertNoException();
    }

    [Fact]
    public void InteractiveAndCinematicAnimationEventsPlayTheirSoundsAndSkipBlankOrUnknownOnes()
    {
        GameController gameController = World.BootTitle();
        AkSoundEngine.postedEvents.Clear();
        TerminalSolved lever = new GameObject("Lever").AddComponent<TerminalSolved>();
        lever.soundEvents = new[] { "Play_lever", " " };
        // InitSound registers the lever's object with the engine (checked at 227).
        lever.InitSound();
        ExilDoorCinematic cinematic = new GameObject("Door").AddComponent<ExilDoorCinematic>();
        cinematic.soundEvents = new[] { "Play_exil_door" };
        // Index 1 is a blank name and index 2 is past the array, so only index 0 posts. The
        // cinematic posts on the controller's soundObject, and its -1 posts nothing.
        lever.PlaySound(0);
        lever.PlaySound(1);
        lever.PlaySound(2);
        cinematic.PlaySound(0);
        cinematic.PlaySound(-1);
        Assert.Contains(lever.gameObject, AkSoundEngine.registeredObjects);
        Assert.Equal(new[] { ("Play_lever", lever.gameObject), ("Play_exil_door", gameController.soundObject) }, AkSoundEngine.postedEvents);
    }
}
