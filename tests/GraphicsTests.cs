/*
 * Tests that build scenes from bare GameObjects or boot the test World, step the engine with
 * StandInEngine.Frame, and then check what reached the camera, renderers, shader globals, quality
 * settings and sound parameters. Several tests read the camera's single BeforeImageEffects command
 * buffer through Mask, so a draw counts only if it is in that buffer on the frame just stepped.
 * The World hooks and game state are static, so each test starts with a reset or a boot. onEntry
 * is cleared in a finally block so the next test does not see it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;

/// <summary>Quality, decor optimisation, the camera's effects and the bloom mask.</summary>
public class GraphicsTests
{
    /// <summary>
    /// Builds a fresh World with one camera that carries a BloomEffect whose bloom material is set.
    /// </summary>
    private static BloomEffect BloomCamera()
    {
        World.Reset();
        GameObject gameObject = new GameObject("Camera");
        // The object stays inactive while its components are added, so the bloom's enable-time
        // code runs only once bloomMaterial is assigned.
        gameObject.SetActive(false);
        gameObject.AddComponent<Camera>();
        BloomEffect bloom = gameObject.AddComponent<BloomEffect>();
        bloom.bloomMaterial = new Material();
        gameObject.SetActive(true);
        return bloom;
    }

    /// <summary>
    /// Makes an active mask mesh with its own material and an intensity of 0.5. The object is
    /// activated last, as in BloomCamera, and activation is what puts it in the bloom mask.
    /// </summary>
    private static PostEffectMaskMesh MaskMesh(string name)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(false);
        gameObject.AddComponent<MeshRenderer>();
        PostEffectMaskMesh mesh = gameObject.AddComponent<PostEffectMaskMesh>();
        mesh.postEffectMaskMaterial = new Material();
        mesh.intensity = 0.5f;
        gameObject.SetActive(true);
        return mesh;
    }

    /// <summary>
    /// Steps one frame and returns the renderers drawn into the camera's mask buffer, in draw
    /// order.
    /// </summary>
    private static Renderer[] Mask(BloomEffect bloom)
    {
        StandInEngine.Frame();
        // Single() throws unless the camera holds exactly one buffer at this event, so every
        // caller also checks that no second buffer was added.
        return bloom.GetComponent<Camera>().GetCommandBuffers(CameraEvent.BeforeImageEffects).Single().draws.Select(d => d.renderer).ToArray();
    }

    [Fact]
    public void BloomDrawsTheActiveMaskMeshesAndRemovingOneLeavesTheMaskAsItWas()
    {
        BloomEffect bloom = BloomCamera();
        PostEffectMaskMesh lit = MaskMesh("Lit");
        // before is taken after Lit is enabled, so it should hold Lit alone; the last assertion
        // relies on that.
        Renderer[] before = Mask(bloom);
        PostEffectMaskMesh hovered = MaskMesh("Hovered");
        // A newly enabled mask mesh is drawn after the meshes already in the mask, and its 0.5
        // intensity reaches its material as _MaskIntensity.
        Assert.Equal(before.Append(hovered.GetComponent<Renderer>()), Mask(bloom));
        Assert.Equal(0.5f, hovered.postEffectMaskMaterial.GetFloat("_MaskIntensity"));
        hovered.gameObject.SetActive(false);
        Assert.Equal(new[] { lit.GetComponent<Renderer>() }, Mask(bloom));
        // Mask is read a second time to show that the buffer stays the same on the next frame.
        Assert.Equal(before, Mask(bloom));
    }

    [Fact]
    public void AddingABloomTwiceDrawsItOnce()
    {
        BloomEffect bloom = BloomCamera();
        PostEffectMaskMesh mesh = MaskMesh("Mesh");
        // The mesh is already in the mask from being enabled, so this second add must not give it
        // a second draw.
        PostEffectMaskRenderer.AddBloom(mesh);
        Assert.Single(Mask(bloom));
    }

    [Fact]
    public void GhostDecorDrawsTwoPassesPerElementWhileEnabled()
    {
        BloomEffect bloom = BloomCamera();
        GameObject gameObject = new GameObject("Ghost");
        DecorsGhost ghost = gameObject.AddComponent<DecorsGhost>();
        ghost.ghostMaterial = new Material();
        // The single ghost element uses a renderer on the ghost's own object, so disabling that
        // object also stops the element.
        ghost.decorsGhostElements = new[] { new DecorsGhost.DecorsGhostElement { renderer = gameObject.AddComponent<MeshRenderer>() } };
        StandInEngine.Frame();
        CommandBuffer buffer = bloom.GetComponent<Camera>().GetCommandBuffers(CameraEvent.BeforeImageEffects).Single();
        // One element gives two draws, shader pass 0 and then pass 1.
        Assert.Equal(new[] { 0, 1 }, buffer.draws.Select(d => d.shaderPass));
        gameObject.SetActive(false);
        Assert.Empty(Mask(bloom));
    }

    [Fact]
    public void BlurIsOffAtZeroIntensity()
    {
        // Only the engine is reset here because this test needs no World objects.
        StandInEngine.Reset();
        GameObject gameObject = new GameObject("Camera");
        gameObject.SetActive(false);
        gameObject.AddComponent<Camera>();
        BlurEffect blur = gameObject.AddComponent<BlurEffect>();
        blur.blurMaterial = new Material();
        gameObject.SetActive(true);
        // Any intensity above zero leaves the blur enabled, and exactly zero disables the
        // component.
        blur.SetIntensity(0.3f);
        Assert.True(blur.enabled);
        blur.SetIntensity(0);
        Assert.False(blur.enabled);
    }

    [Fact]
    public void DecorsOptimizerHidesRawMeshesShowsCombinedOnesAndUndoesItsParentsScale()
    {
        BloomEffect bloom = BloomCamera();
        GameObject place = new GameObject("Place");
        DecorsOptimizer optimizer = World.Add<DecorsOptimizer>(place);
        // The scale is set after the optimizer is added, so Init must read the parent's current
        // scale.
        place.transform.localScale = new Vector3(2, 4, 0.5f);
        PostEffectMaskMesh rawMask = MaskMesh("Raw");
        MeshFilter combined = World.Add<MeshFilter>(optimizer.gameObject, "Combined");
        combined.mesh = new Mesh();
        combined.gameObject.SetActive(false);
        // The raw element has no MeshFilter; only its renderer is hidden.
        optimizer.rawMeshs = new[] { new DecorsOptimizer.MeshElement(null, rawMask.GetComponent<Renderer>()) };
        optimizer.combinedMeshs = new[] { new DecorsOptimizer.MeshElement(combined, combined.gameObject.AddComponent<MeshRenderer>()) };
        optimizer.combineMeshFilter = World.Add<MeshFilter>(optimizer.gameObject, "Combine");
        optimizer.Init();
        StandInEngine.Frame();
        // Each axis gets the reciprocal of the parent's scale (2→0.5, 4→0.25, 0.5→2), so the
        // product on every axis is 1.
        Assert.Equal(new Vector3(0.5f, 0.25f, 2), optimizer.transform.localScale);
        Assert.False(rawMask.GetComponent<Renderer>().enabled);
        Assert.False(rawMask.enabled);
        Assert.True(combined.gameObject.activeSelf);
        Assert.False(combined.mesh.isReadable);
        // Compared with == rather than Assert.Null so that a destroyed Unity object also counts as
        // null.
        Assert.True(optimizer.combineMeshFilter == null);
        // The hidden raw mask mesh also leaves the bloom mask, which ends up with no draws.
        Assert.Empty(Mask(bloom));
    }

    [Fact]
    public void EnteringAPlaceSetsItsColoursAndEdgesAndTheTerminalSwitchesThemAndBack()
    {
        GameController gameController = World.BootTitle();
        CameraController camera = gameController.GetCameraController();
        LevelColors colors = World.placeController.levelDefinition.abbayeColors;
        // The colour map is replaced with a 16×1 texture so that the assertions below can check it
        // by reference.
        colors.colorMap = new Texture2D(16, 1, TextureFormat.ARGB32, false);
        // Resuming the title place is what pushes its colours, edge material and skybox to the
        // camera effects.
        World.placeController.ResumePlace(World.titleScreen, null, false, true, false, World.titleScreen.cameraZone);
        Assert.Same(colors.colorMap, camera.GetBloom().colorMap);
        Assert.Same(World.titleScreen.edgeDetectMaterial, camera.GetEdgeDetectEffect().edgeDetectMaterial);
        Assert.Same(colors, camera.GetColorEffect().levelColors);
        // The sky texture is taken from the first entry of the level colours' skyboxes.
        Assert.Same(colors.skyboxes[0], camera.GetColorEffect().skyboxTexture);
        TerminalUI terminal = gameController.uiController.GetTerminalUI();
        TerminalNavigationUI navigation = terminal.terminalNavigationUI;
        navigation.prevMenu = World.Add<Image>(navigation.gameObject);
        navigation.nextMenu = World.Add<Image>(navigation.gameObject);
        // Both arrow arrays share one three-sprite array, and the images are added before Resume
        // and Open use them.
        navigation.prevMenuSprites = navigation.nextMenuSprites = new Sprite[3];
        terminal.Resume(true);
        // Opening the terminal turns terminal mode on in the colour effect, and closing it turns
        // the mode off again.
        terminal.Open(false);
        Assert.True(camera.GetColorEffect().IsTerminal());
        terminal.Close();
        Assert.False(camera.GetColorEffect().IsTerminal());
        World.AssertNoException();
    }

    [Fact]
    public void QualityFollowsThePlacesMediumSettingsUntilSwitchedByHand()
    {
        GameController gameController = World.BootTitle();
        // The title place is given medium settings that differ from the values expected before any
        // switch: Medium anti-aliasing against High, Low shadows against VeryHigh.
        World.titleScreen.mediumQuality = new Place.PlaceQuality { aaQuality = SubpixelMorphologicalAntialiasing.Quality.Medium, shadowResolution = ShadowResolution.Low };
        PostProcessLayer layer = gameController.GetCameraController().GetPostProcessLayer();
        StandInEngine.Frame();
        // Before the quality is set to MEDIUM, the place's medium settings are not applied.
        Assert.Equal(SubpixelMorphologicalAntialiasing.Quality.High, layer.subpixelMorphologicalAntialiasing.quality);
        Assert.Equal(ShadowResolution.VeryHigh, QualitySettings.shadowResolution);
        // Setting MEDIUM through the platform options applies the place's medium settings on the
        // next frame, including the SMAA mode itself.
        gameController.GetPlateformController().GetOptions().SetQuality((int)QualityController.QualityMode.MEDIUM);
        StandInEngine.Frame();
        Assert.Equal(PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing, layer.antialiasingMode);
        Assert.Equal(SubpixelMorphologicalAntialiasing.Quality.Medium, layer.subpixelMorphologicalAntialiasing.quality);
        Assert.Equal(ShadowResolution.Low, QualitySettings.shadowResolution);
        // A switch by hand moves each setting one step from the place's value: anti-aliasing from
        // Medium to High and shadows from Low to Medium.
        gameController.GetQualityController().SwitchAAQuality();
        gameController.GetQualityController().SwitchShadowResolution();
        StandInEngine.Frame();
        Assert.Equal(SubpixelMorphologicalAntialiasing.Quality.High, layer.subpixelMorphologicalAntialiasing.quality);
        Assert.Equal(ShadowResolution.Medium, QualitySettings.shadowResolution);
        World.AssertNoException();
    }

    [Fact]
    public void ThePlacesWindAndTheScreenSizeReachTheShadersAndTheWindSound()
    {
        GameController gameController = World.BootTitle();
        WindConfig wind = World.titleScreen.wind;
        // Both curves are flat at 1, so the wind depends only on the two rates.
        wind.windSpeedCurve = wind.windForceCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
        wind.windSpeedRate = 2;
        wind.windForceRate = 0.5f;
        Screen.SetResolution(3840, 2160, true);
        // 30 frames of 0.1 s give 3 s of game time.
        for (int i = 0; i < 30; i++)
        {
            StandInEngine.Frame(0.1f);
        }
        Assert.Equal(0.5f, Shader.GetGlobalFloat("_WindForceRate"));
        // 6 is the 3 s stepped above times the speed rate of 2 times the curve value of 1.
        Assert.Equal(6f, Shader.GetGlobalVector("_WindTime").y, 3);
        // The 3840×2160 resolution set above is expected to give a resolution scale of 0.5.
        Assert.Equal(0.5f, Shader.GetGlobalFloat("_ResolutionScale"));
        Assert.InRange(AkSoundEngine.rtpcValues[("wind_force", gameController.soundObject)], 1f, 25f);
        World.AssertNoException();
    }

    [Fact]
    public void ThePhysicsStepFollowsAFrameRateAbove100AndComesBackBelow()
    {
        World.BootTitle();
        float defaultStep = Time.fixedDeltaTime;
        // 1500 frames at 250 fps are 6 s above 100 fps, long enough for the physics step to follow
        // the frame time.
        for (int i = 0; i < 1500; i++)
        {
            StandInEngine.Frame(1 / 250f);
        }
        // The step is compared to 5 decimals because it is a computed float.
        Assert.Equal(1 / 250f, Time.fixedDeltaTime, 5);
        for (int i = 0; i < 300; i++)
        {
            StandInEngine.Frame(1 / 30f);
        }
        // After 10 s at 30 fps the step is back to the exact value read before the fast frames.
        Assert.Equal(defaultStep, Time.fixedDeltaTime);
        World.AssertNoException();
    }

    [Fact]
    public void TheEntryPlaceStartingBakesItsShadowCastersOptimisesItsDecorsAndSkipsADeletedCaster()
    {
        MeshRenderer caster = null, raw = null;
        MeshFilter combined = null;
        // onEntry runs on the entry place's root before the game starts, so its shadow casters and
        // decors exist when the place bakes them.
        World.onEntry = root =>
        {
            Place place = root.GetComponent<Place>();
            caster = World.Add<MeshRenderer>(root, "Caster");
            MeshRenderer deleted = World.Add<MeshRenderer>(root, "Deleted");
            place.shadowCastersBaking = new[] { new Place.ShadowCasterBaking(caster) { shadowCastFinal = false, displayMeshesFinal = false }, new Place.ShadowCasterBaking(deleted) };
            // The destroyed caster stays in shadowCastersBaking, so the bake meets a destroyed
            // renderer and must still finish with no exception.
            Object.DestroyImmediate(deleted.gameObject);
            DecorsOptimizer optimizer = place.decorsOptimizer = World.Add<DecorsOptimizer>(root);
            raw = World.Add<MeshRenderer>(root, "Raw");
            combined = World.Add<MeshFilter>(optimizer.gameObject, "Combined");
            combined.mesh = new Mesh();
            combined.gameObject.SetActive(false);
            optimizer.combineMeshFilter = World.Add<MeshFilter>(optimizer.gameObject, "Combine");
            optimizer.rawMeshs = new[] { new DecorsOptimizer.MeshElement(null, raw) };
            optimizer.combinedMeshs = new[] { new DecorsOptimizer.MeshElement(combined, combined.gameObject.AddComponent<MeshRenderer>()) };
        };
        try
        {
            World.StartNewGame();
            World.AssertNoException();
            // A caster marked with shadowCastFinal and displayMeshesFinal false ends with shadows
            // off and its renderer disabled.
            Assert.Equal(ShadowCastingMode.Off, caster.shadowCastingMode);
            Assert.False(caster.enabled);
            Assert.False(raw.enabled);
            Assert.True(combined.gameObject.activeSelf);
            Assert.False(combined.mesh.isReadable);
        }
        finally
        {
            // The hook is static and would run for every later game start, so it is cleared even
            // when an assertion fails.
            World.onEntry = null;
        }
    }
}
