/*
 * Runs the quit-to-title path at low quality against StandInEngine. It registers a builder for the
 * reload scene, records each scene request, and drives the pause and confirm menus. It then fires
 * the load UI's end-of-animation callback by hand and checks the reload screen's state. The last
 * steps check that TryLaunchGame requests the tour scene only on its first call and sets the
 * loader's Loop flag on the second.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>Quitting to the title at low quality goes through the reload screen, which reloads the main scene once the bundles are in.</summary>
public class ReloadTests
{
    /// <summary>Calls an animation event where the animator does, after the frame's Update.</summary>
    private class AnimationEvent : MonoBehaviour
    {
        /// <summary>
        /// Runs once: LateUpdate invokes it and then clears it, so later frames do nothing.
        /// </summary>
        public System.Action onEvent;

        public void LateUpdate()
        {
            onEvent?.Invoke();
            onEvent = null;
        }
    }

    [Fact]
    public void QuittingAtLowQualityShowsTheReloadScreenThenReloadsTheMainScene()
    {
        GameController gameController = World.StartNewGame();
        gameController.GetPlateformController().GetOptions().SetQuality((int)QualityController.QualityMode.LOW);
        ReloadScreen screen = null;
        // The object stays inactive while its components are added and wired, so their Awake and
        // OnEnable already see the loader and demo end screen set.
        StandInEngine.AddSceneBuilder(LevelDefinition.RELOAD_SCENE_NAME, () =>
        {
            GameObject gameObject = new GameObject("ReloadScreen");
            gameObject.SetActive(false);
            screen = gameObject.AddComponent<ReloadScreen>();
            screen.loader = World.Add<Animator>(gameObject, "Loader");
            screen.loader.gameObject.SetActive(false);
            screen.demoEndScreen = World.Add<DemoEndScreen>(gameObject);
            World.Add<EventSystem>(gameObject);
            gameObject.SetActive(true);
        });
        List<string> scenes = new List<string>();
        StandInEngine.SceneRequested += scene => scenes.Add(scene);
        MainMenu menu = gameController.uiController.mainMenu;
        World.PressKey(KeyCode.Escape);
        World.EndSwap();
        World.Click(menu.pauseMenu.quitterButton);
        World.EndSwap();
        World.Click(menu.confirmQuitMenu.yesButton);
        // Invokes loadUI.EndAnimation in the next frame's LateUpdate, after that frame's Update,
        // the way an animator event would.
        new GameObject("Animator").AddComponent<AnimationEvent>().onEvent = gameController.uiController.loadUI.EndAnimation;
        StandInEngine.Frame();
        StandInEngine.Frame();
        Assert.Equal(new[] { LevelDefinition.RELOAD_SCENE_NAME }, scenes);
        Assert.Null(GameController.GetInstance());
        Assert.True(screen.loader.gameObject.activeSelf);
        Assert.False(screen.demoEndScreen.IsDisplayed());
        Assert.Null(EventSystem.current);
        screen.TryLaunchGame();
        StandInEngine.Frame();
        Assert.Equal(new[] { LevelDefinition.RELOAD_SCENE_NAME, "tour" }, scenes);
        Assert.True(Object.FindObjectOfType<LoadSceneInfos>().HasPreLoadTitle());
        // The first TryLaunchGame requests the tour scene without setting Loop; the second
        // requests nothing new but sets Loop, as the count staying at two shows.
        Assert.False(screen.loader.GetBool("Loop"));
        screen.TryLaunchGame();
        StandInEngine.Frame();
        Assert.Equal(2, scenes.Count);
        Assert.True(screen.loader.GetBool("Loop"));
        World.AssertNoException();
    }
}
