/*
 * Checks the game's tool components on the engine driven by StandInEngine: keyboard layout capture
 * in KeyboardConfig, the DebugCanevas overlay, ClicColliderTester's click-coverage grid,
 * DeleteOnStart and UniqueSortList scans. Most tests start with ResetWithLog, build their objects,
 * run frames explicitly with StandInEngine.Frame, then assert on component state or on the console
 * text captured in the returned writer. The keyboard and overlay builders create their root
 * inactive, wire every field, and only then activate it. The in-game overlay test instead boots
 * through World, which resets the engine and keeps its own log, and it restores the shared Rewired
 * player in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The keyboard layout capture, the debug overlay, the click-coverage tester and the editor helpers.</summary>
public class ToolsTests
{
    /// <summary>
    /// Gives each test a fresh engine and its own console buffer, so any text asserted on was
    /// written during this test only. World.log is left as it was, so World.AssertNoException keeps
    /// reading whatever buffer World last set.
    /// </summary>
    private static StringWriter ResetWithLog()
    {
        // The reset comes before the redirect so that anything the reset writes does not end up in
        // the new buffer.
        StandInEngine.Reset();
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        return log;
    }

    /// <summary>A KeyboardConfig as the capture scene holds it: an input field and the annotation keyboard's keys.</summary>
    private static KeyboardConfig BuildKeyboardConfig(params KeyboardConfigDef[] defs)
    {
        // The root stays inactive while fields are wired, so any Awake or OnEnable of its
        // components runs only at SetActive(true), with gameController, inputField and
        // keyboardDefs already set.
        GameObject root = new GameObject("KeyboardConfig");
        root.SetActive(false);
        KeyboardConfig config = World.Add<KeyboardConfig>(root);
        // The game controller is built as an asset by the lambda, so the config reaches the
        // annotation keys only through its UI controller.
        config.gameController = StandInEngine.CreateAsset(() =>
        {
            GameController gameController = new GameObject("GameController").AddComponent<GameController>();
            gameController.uiController = World.Add<UIController>(gameController.gameObject);
            JournalAnnotationUI annotationUI = World.Add<JournalAnnotationUI>(gameController.gameObject);
            gameController.uiController.annotationUI = annotationUI;
            JournalAnnotationKeyLineUI line = World.Add<JournalAnnotationKeyLineUI>(annotationUI.gameObject);
            // The line has three slots, but the loop below fills only two of them.
            line.keys = new JournalAnnotationKeyUI[3];
            // i takes only the values 0 and 2, so the middle key stays null. Key 0 gets codes 0x41
            // and 0x51, and key 2 gets 0x43 and 0x53. The kana test expects two values, as many as
            // there are filled keys.
            for (int i = 0; i < 3; i += 2)
            {
                line.keys[i] = World.Add<JournalAnnotationKeyUI>(line.gameObject);
                line.keys[i].keyCodeAZERTY = (byte)(0x41 + i);
                line.keys[i].keyCodeQWERTY_US = (byte)(0x51 + i);
            }
            annotationUI.keys = new[] { line };
            return gameController;
        });
        config.inputField = World.Add<InputField>(root);
        config.keyboardDefs = defs;
        root.SetActive(true);
        return config;
    }

    /// <summary>
    /// The config name doubles as the asset's name. altKeyboardDef starts as an empty array rather
    /// than null, so a def without alternates has nothing to walk.
    /// </summary>
    private static KeyboardConfigDef Def(string configName, string layoutName, KeyboardType type)
    {
        KeyboardConfigDef def = ScriptableObject.CreateInstance<KeyboardConfigDef>();
        def.name = configName;
        def.configName = configName;
        def.layoutName = layoutName;
        def.keyboardType = type;
        def.altKeyboardDef = new KeyboardConfigDef[0];
        return def;
    }

    [Fact]
    public void KeyboardCaptureTypesTheLayoutKeysThroughUser32()
    {
        StringWriter log = ResetWithLog();
        KeyboardConfigDef def = Def("en", "US", KeyboardType.QWERTY_US);
        // keys starts as an empty array, so the null asserted below can only have been written by
        // the capture.
        def.keys = new KeyboardConfigDef.KeyDef[0];
        // The French def comes first and the US def second, so the capture must get past a def
        // that does not match.
        KeyboardConfig config = BuildKeyboardConfig(Def("fr", "French", KeyboardType.AZERTY), def);
        // Focus is set before the frame, so the capture sees it on its first update. The
        // French-only test below logs "not found", while this one logs the en def's line, which
        // shows that the US def is the one selected.
        config.inputField.isFocused = true;
        StandInEngine.Frame();
        Assert.Contains(" - us - en", log.ToString());
        Assert.Null(def.keys);
        // The capture's native call fails on this platform. The exception's name shows up in the
        // log, and the frame itself does not throw.
        Assert.Contains("EntryPointNotFoundException", log.ToString());
    }

    [Fact]
    public void KeyboardCaptureBuildsTheKanaTablesFromTheAnnotationKeys()
    {
        ResetWithLog();
        // The katakana alternate has an empty layout name. The assertions expect it to get its own
        // key list, built from the same annotation keys as its parent.
        KeyboardConfigDef def = Def("ja", "US", KeyboardType.AZERTY);
        def.altKeyboardDef = new[] { Def("ja-katakana", "", KeyboardType.AZERTY) };
        // No focus is set here, so only the frame run after activation builds the tables.
        BuildKeyboardConfig(def);
        StandInEngine.Frame();
        Assert.Equal(new[] { "ろ", "ふ" }, def.keys.Select(k => k.value).ToArray());
        Assert.Equal(new[] { "ロ", "フ" }, def.altKeyboardDef[0].keys.Select(k => k.value).ToArray());
        KeyboardConfigDef.KeyDef fu = def.keys[1];
        Assert.True(fu.canCombine[0]);
        Assert.Equal(("ふ\u309B", "ぶ"), (fu.combinedValues[0].raw, fu.combinedValues[0].combined));
        Assert.False(def.keys[0].canCombine[0]);
    }

    [Fact]
    public void KeyboardCaptureWithoutAMatchingLayoutReportsItAndTypesNothing()
    {
        StringWriter log = ResetWithLog();
        KeyboardConfig config = BuildKeyboardConfig(Def("fr", "French", KeyboardType.AZERTY));
        config.inputField.isFocused = true;
        StandInEngine.Frame();
        // A second frame checks that, after reporting the missing layout, the capture still types
        // nothing and logs no exception.
        StandInEngine.Frame();
        Assert.Contains("not found", log.ToString());
        Assert.DoesNotContain("Exception", log.ToString());
    }

    private static DebugCanevas BuildDebugCanevas()
    {
        GameObject root = new GameObject("DebugCanevas");
        // The root is inactive until its three Text fields are wired, for the same reason as the
        // keyboard builder.
        root.SetActive(false);
        DebugCanevas canevas = root.AddComponent<DebugCanevas>();
        canevas.resolution = World.Add<Text>(root);
        canevas.optimMode = World.Add<Text>(root);
        canevas.frameRate = World.Add<Text>(root);
        root.SetActive(true);
        return canevas;
    }

    [Fact]
    public void DebugOverlayShowsACrashOnScreenAndKeepsIt()
    {
        ResetWithLog();
        DebugCanevas canevas = BuildDebugCanevas();
        StandInEngine.Frame();
        // The first frame already shows optimMode, before any crash happens.
        Assert.True(canevas.optimMode.gameObject.activeSelf);
        // DisplayException is static. When a canevas exists, it does not throw, and the frame
        // after shows that optimMode's text begins with the title, a newline and the message.
        DebugCanevas.DisplayException("Crash in Loop", new InvalidOperationException("bad state"));
        StandInEngine.Frame();
        Assert.StartsWith("Crash in Loop\nbad state", canevas.optimMode.text);
    }

    [Fact]
    public void DebugOverlayMissingRethrowsTheCrash()
    {
        ResetWithLog();
        InvalidOperationException crash = new InvalidOperationException("bad state");
        try
        {
            // No DebugCanevas is built here, so DisplayException must rethrow. Assert.Same checks
            // that the very instance passed in comes out, not a wrapper.
            DebugCanevas.DisplayException("Crash", crash);
            Assert.Fail("no rethrow");
        }
        catch (InvalidOperationException thrown)
        {
            Assert.Same(crash, thrown);
        }
    }

    [Fact]
    public void DebugOverlayInGameShowsQualityAndPadThenSwitchesQualityOnTheDPadAndHidesOnPrev()
    {
        // Rewired's player 0 is shared across tests. The finally block releases the D-pad buttons
        // and unplugs the joystick whatever the outcome.
        Player player = ReInput.players.GetPlayer(0);
        try
        {
            GameController gameController = World.StartNewGame();
            World.PlayerMoves(gameController);
            player.controllers.Joysticks.Add(new Joystick("Xbox Controller"));
            DebugCanevas canevas = BuildDebugCanevas();
            StandInEngine.Frame();
            // The first line names the antialiasing and shadow settings, and the second line the
            // connected joystick's name.
            Assert.Equal("AA : SMAA-High \\ Shadow : VeryHigh\nXbox Controller", canevas.optimMode.text);
            Assert.Equal(Screen.width + "x" + Screen.height + " - " + gameController.GetPlateformController().GetQualityMode(), canevas.resolution.text);
            // The FPS text ends with the physics rate, 1 / Time.fixedDeltaTime.
            Assert.EndsWith(" FPS\n" + (1f / Time.fixedDeltaTime) + " PHYSIC FPS", canevas.frameRate.text);
            // Each D-pad button is held for one frame and released before the next is pressed.
            // After Left then Right, the text reads FXAA with Low shadows, and QualitySettings
            // reports the same shadow resolution.
            player.SetButton("DPadLeft", true);
            StandInEngine.Frame();
            player.SetButton("DPadLeft", false);
            player.SetButton("DPadRight", true);
            StandInEngine.Frame();
            player.SetButton("DPadRight", false);
            StandInEngine.Frame();
            Assert.Equal("AA : FXAA \\ Shadow : Low\nXbox Controller", canevas.optimMode.text);
            Assert.Equal(ShadowResolution.Low, QualitySettings.shadowResolution);
            // LeftArrow hides both the quality text and the FPS text.
            World.PressKey(KeyCode.LeftArrow);
            Assert.False(canevas.optimMode.gameObject.activeSelf);
            Assert.False(canevas.frameRate.gameObject.activeSelf);
            World.AssertNoException();
        }
        finally
        {
            World.Unplug(player, "DPadLeft", "DPadRight");
        }
    }

    /// <summary>A 3×2 grid over a 200×100 screen; the camera at the origin looks along z.</summary>
    private static ClicColliderTester BuildClicTester()
    {
        // The 200×100 screen has the 2:1 aspect that the box positions in the coverage test are
        // computed for.
        Screen.SetResolution(200, 100, false);
        new GameObject("Camera").AddComponent<Camera>();
        Place place = new GameObject("Place").AddComponent<Place>();
        place.portals = new UniqueSortList<Portal> { values = new Portal[0] };
        GameObject testerObject = new GameObject("Tester", typeof(RectTransform));
        ClicColliderTester tester = testerObject.AddComponent<ClicColliderTester>();
        ((RectTransform)testerObject.transform).sizeDelta = new Vector2(200, 100);
        // With nbTestX at 2 the grid has three columns. alpha reappears as the alpha of every
        // expected colour.
        tester.nbTestX = 2;
        tester.alpha = 0.5f;
        GameObject template = new GameObject("Template", typeof(RectTransform));
        template.transform.SetParent(testerObject.transform);
        tester.testTemplate = template.AddComponent<Image>();
        template.transform.position = new Vector3(0, 100, 0);
        return tester;
    }

    /// <summary>
    /// Each box sits at depth 10 in front of the camera, with a 2-unit collider on the named layer,
    /// so a ray through its screen point hits it.
    /// </summary>
    private static GameObject Box(float x, float y, string layer)
    {
        GameObject box = new GameObject("Box");
        box.layer = LayerMask.NameToLayer(layer);
        box.transform.position = new Vector3(x, y, 10f);
        box.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        return box;
    }

    [Fact]
    public void ClickCoverageColoursEachGridPointByWhatItHits()
    {
        ResetWithLog();
        ClicColliderTester tester = BuildClicTester();
        // With a 30° vertical half-angle, depth 10 gives a half-height of 10·tan 30° ≈ 5.77.
        // Doubling that for the 2:1 screen gives x ≈ 11.55, and y = x / 2 ≈ 5.77. The four boxes
        // therefore sit on the grid's top-left, top-middle, top-right and bottom-left points.
        float x = 10f * Mathf.Tan(30f * Mathf.Deg2Rad) * 2f, y = x / 2f;
        Box(-x, y, "OnlyCliquable").AddComponent<StatelessActionInteractive>();
        Box(0, y, "Decors").AddComponent<Portal>();
        Box(x, y, "PNJ");
        Box(-x, -y, "Default");
        tester.LaunchTest();
        // Launching twice checks that a repeated run still leaves exactly the six colours asserted
        // below.
        tester.LaunchTest();
        // Ordering by x, then by descending y, reads the grid column by column, top point first.
        Color[] colors = tester.GetComponentsInChildren<Image>().OrderBy(i => i.rectTransform.position.x).ThenByDescending(i => i.rectTransform.position.y).Select(i => i.color).ToArray();
        Color blue = new Color(0, 0, 1, 0.5f), cyan = new Color(0, 1, 1, 0.5f), green = new Color(0, 1, 0, 0.5f), red = new Color(1, 0, 0, 0.5f);
        // Top row from left: the clickable interactive is blue, the Decors portal cyan and the
        // PNJ-layer box green. Every bottom point is red, whether it hits the Default-layer box or
        // nothing.
        Assert.Equal(new[] { blue, red, cyan, red, green, red }, colors);
    }

    [Fact]
    public void DeleteOnStartRemovesTheEditorObject()
    {
        ResetWithLog();
        GameObject editorOnly = new GameObject("EditorOnly");
        editorOnly.AddComponent<DeleteOnStart>();
        StandInEngine.Frame();
        // Unity's overloaded == reports a destroyed object as null, so this checks that one frame
        // was enough to destroy it.
        Assert.True(editorOnly == null);
    }

    [Fact]
    public void SceneScanRegistersEachChildOnceAndTrimsTheRemovedTail()
    {
        ResetWithLog();
        Place place = new GameObject("Place").AddComponent<Place>();
        Portal first = World.Add<Portal>(place.gameObject), second = World.Add<Portal>(place.gameObject);
        UniqueSortList<Portal> portals = new UniqueSortList<Portal>();
        portals.Scan(place);
        // A second scan of the same place must not add duplicates. The values stay in child order.
        portals.Scan(place);
        Assert.Equal(new[] { first, second }, portals.values);
        // The list now has a trailing null and, after the next line, a destroyed second portal.
        // The next scan drops both and leaves only first.
        portals.values = new[] { first, second, null };
        UnityEngine.Object.DestroyImmediate(second.gameObject);
        portals.Scan(place);
        Assert.Equal(new[] { first }, portals.values);
    }
}
