/*
 * The title flow is driven through World helpers: BootTitle, BootToRootMenu and StartNewGame reach
 * a starting point, and Click, PressButton and PressKey act as input. EndSwap or
 * loadUI.EndAnimation finishes each transition before the next assertion. Save slots are written
 * through GetGameSession to give a slot content or files. Tests check posted sound events, menu
 * labels, files under persistentDataPath/Local and which GameController instance is current after
 * a reload.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The title, its save slots, a new game, the pause and the way back to the title.</summary>
public class TitleTests
{
    private static string[] Events()
    {
        // Names of the posted sound events in posting order, for the Contains checks.
        return AkSoundEngine.postedEvents.Select(e => e.name).ToArray();
    }

    [Fact]
    public void BootShowsTheTitleMenuAndStartsTheWind()
    {
        GameController gameController = World.BootTitle();
        MainMenu menu = gameController.uiController.mainMenu;
        Assert.True(menu.IsOpen());
        Assert.True(menu.WaitPressButton());
        Assert.True(menu.pressButton.activeSelf);
        Assert.Same(World.titleScreen, gameController.GetPlaceController().GetCurrentPlace());
        Assert.True(World.titleScreen.gameObject.activeSelf);
        Assert.Contains("Play_wind_global", Events());
        Assert.Contains("Play_amb_lvl1", Events());
        // Three save slots, indexed 0 to 2 here and shown as save1 to save3 in the menu.
        Assert.Equal(3, gameController.GetPlaceController().GetGameSaves().Length);
    }

    [Fact]
    public void FirstButtonPressShowsTheEulaAndAcceptingItOpensTheRootMenu()
    {
        GameController gameController = World.BootTitle();
        MainMenu menu = gameController.uiController.mainMenu;
        // With no acceptance stored, the first press leads to the EULA menu instead of the root
        // menu.
        World.PressButton();
        Assert.False(menu.WaitPressButton());
        World.EndSwap();
        Assert.Same(menu.eulaMenu, menu.GetCurrentMenu());
        World.Click(menu.eulaMenu.acceptButton);
        World.EndSwap();
        // Accepting stores 1 under this PlayerPrefs key; the second argument makes an absent key
        // read 0.
        Assert.Equal(1, PlayerPrefs.GetInt("COS_EULA_LOCAL", 0));
        Assert.Same(menu.rootMenu, menu.GetCurrentMenu());
        Assert.True(menu.rootMenu.gameObject.activeSelf);
        Assert.False(menu.eulaMenu.gameObject.activeSelf);
        World.AssertNoException();
    }

    [Fact]
    public void ChoosingASaveSlotSelectsItAndOpensThePlayMenu()
    {
        GameController gameController = World.BootToRootMenu();
        MainMenu menu = gameController.uiController.mainMenu;
        // Writing places into slot index 2 makes save3 non-empty, so it shows an ABBEY label and a
        // rune count while save2 stays EMPTY.
        gameController.GetPlaceController().GetGameSaves()[2].GetGameSession().SavePlaces("0_1|0|60", false);
        World.Click(menu.rootMenu.playButton);
        World.EndSwap();
        Assert.Same(menu.selectSaveMenu, menu.GetCurrentMenu());
        Assert.Equal("EMPTY", menu.selectSaveMenu.save2Name.text);
        Assert.StartsWith("ABBEY ", menu.selectSaveMenu.save3Name.text);
        Assert.Equal("0/186", menu.selectSaveMenu.save3Runes.text);
        // Save2 is slot index 1, which becomes the selected save; being empty, its play menu shows
        // the new-game text and hides delete.
        World.Click(menu.selectSaveMenu.save2Button);
        World.EndSwap();
        Assert.Same(gameController.GetPlaceController().GetGameSaves()[1], gameController.GetPlaceController().GetGameSave());
        Assert.Same(menu.playMenu, menu.GetCurrentMenu());
        Assert.True(menu.playMenu.newGameText.gameObject.activeSelf);
        Assert.False(menu.playMenu.deleteButton.gameObject.activeSelf);
    }

    [Fact]
    public void NewGameBlinksToTheEntryPortalWithThePlayer()
    {
        GameController gameController = World.StartNewGame();
        World.AssertNoException();
        Assert.NotNull(gameController.GetPlayerController());
        // A new game puts the player at (3,0,4), the exit of the entry portal.
        Assert.Equal(new Vector3(3, 0, 4), gameController.GetPlayerController().transform.position);
        Assert.Same(World.entry, gameController.GetPlaceController().GetCurrentPlace());
        Assert.False(gameController.uiController.mainMenu.IsOpen());
        Assert.False(gameController.GetPlaceController().IsOnTitleScreen());
    }

    [Fact]
    public void EscapePausesEveryAnimatorParticleAgentAndTheSoundThenResumeRestoresThem()
    {
        GameController gameController = World.StartNewGame();
        MainMenu menu = gameController.uiController.mainMenu;
        Animator animator = gameController.GetPlayerController().GetComponentInChildren<Animator>();
        // A speed of 2 rather than 1 shows that resuming restores the earlier value rather than a
        // default; the agent's velocity is checked the same way.
        animator.speed = 2;
        ParticleSystem particles = World.Add<ParticleSystem>(World.entry.gameObject);
        particles.Play();
        UnityEngine.AI.NavMeshAgent agent = World.Add<UnityEngine.AI.NavMeshAgent>(World.entry.gameObject);
        agent.velocity = new Vector3(1, 0, 2);
        World.PressKey(KeyCode.Escape);
        Assert.True(gameController.GetPauseController().InPause());
        Assert.Equal(0, animator.speed);
        Assert.False(particles.isPlaying);
        Assert.Equal(Vector3.zero, agent.velocity);
        Assert.Contains("Global_pause", Events());
        World.EndSwap();
        Assert.Same(menu.pauseMenu, menu.GetCurrentMenu());
        World.Click(menu.pauseMenu.resumeButton);
        World.EndSwap();
        Assert.False(menu.IsOpen());
        Assert.False(gameController.GetPauseController().InPause());
        Assert.Equal(2, animator.speed);
        Assert.True(particles.isPlaying);
        Assert.Equal(new Vector3(1, 0, 2), agent.velocity);
        World.AssertNoException();
    }

    [Fact]
    public void DeletingASaveRemovesItsFilesAndEmptiesTheSlot()
    {
        GameController gameController = World.BootToRootMenu();
        MainMenu menu = gameController.uiController.mainMenu;
        GameSave gameSave = gameController.GetPlaceController().GetGameSaves()[0];
        // These place and journal writes create the four files matching *_0* for slot 0.
        gameSave.GetGameSession().SavePlaces("0_1|0|60", false);
        gameSave.GetGameSession().SaveJournal("1", false);
        string folder = Path.Combine(Application.persistentDataPath, "Local");
        Assert.Equal(4, Directory.GetFiles(folder, "*_0*").Length);
        World.Click(menu.rootMenu.playButton);
        World.EndSwap();
        World.Click(menu.selectSaveMenu.save1Button);
        World.EndSwap();
        Assert.True(menu.playMenu.deleteButton.gameObject.activeSelf);
        World.Click(menu.playMenu.deleteButton);
        World.EndSwap();
        World.Click(menu.deleteSaveMenu.yesButton);
        World.EndSwap();
        // Deleting removes every file of the slot and resets it to an empty save at ABBAYE place
        // 0.
        Assert.Empty(Directory.GetFiles(folder, "*_0*"));
        Assert.True(gameSave.IsEmptySave());
        Assert.Equal(new PlaceId(LevelType.ABBAYE, 0), gameSave.GetCurrentPlaceId());
        Assert.Same(menu.playMenu, menu.GetCurrentMenu());
        World.AssertNoException();
    }

    [Fact]
    public void QuitToTitleRebuildsTheGameControllerOnTheTitle()
    {
        GameController gameController = World.StartNewGame();
        MainMenu menu = gameController.uiController.mainMenu;
        World.PressKey(KeyCode.Escape);
        World.EndSwap();
        World.Click(menu.pauseMenu.quitterButton);
        World.EndSwap();
        Assert.Same(menu.confirmQuitMenu, menu.GetCurrentMenu());
        World.Click(menu.confirmQuitMenu.yesButton);
        // Confirming the quit shows the loading screen; ending its animation and running one frame
        // rebuild the controller on the title.
        Assert.True(gameController.uiController.loadUI.gameObject.activeSelf);
        gameController.uiController.loadUI.EndAnimation();
        StandInEngine.Frame();
        GameController title = GameController.GetInstance();
        Assert.NotNull(title);
        Assert.NotSame(gameController, title);
        // Unity's == reports a destroyed object as null, so this shows the old controller was
        // destroyed while the reference is still held.
        Assert.True(gameController == null);
        Assert.True(title.GetPlaceController().IsOnTitleScreen());
        Assert.True(title.uiController.mainMenu.WaitPressButton());
        Assert.Null(title.GetPlayerController());
        Assert.Contains("Stop_wind_global", Events());
        World.AssertNoException();
    }

    [Fact]
    public void RefusingTheEulaReloadsTheTitleWithoutAcceptingIt()
    {
        GameController gameController = World.BootTitle();
        MainMenu menu = gameController.uiController.mainMenu;
        World.PressButton();
        World.EndSwap();
        World.Click(menu.eulaMenu.refuseButton);
        Assert.True(gameController.uiController.loadUI.gameObject.activeSelf);
        gameController.uiController.loadUI.EndAnimation();
        StandInEngine.Frame();
        // Refusing reloads the title without storing acceptance, so the key still reads the
        // default 0.
        Assert.Equal(0, PlayerPrefs.GetInt("COS_EULA_LOCAL", 0));
        Assert.NotSame(gameController, GameController.GetInstance());
        Assert.True(GameController.GetInstance().uiController.mainMenu.WaitPressButton());
        World.AssertNoException();
    }

    [Fact]
    public void AnsweringNoKeepsTheSaveAndTheGameGoesOn()
    {
        GameController gameController = World.StartNewGame();
        MainMenu menu = gameController.uiController.mainMenu;
        GameSave gameSave = gameController.GetPlaceController().GetGameSave();
        // Giving the save content makes the IsEmptySave check below meaningful after answering No.
        gameSave.GetGameSession().SavePlaces("0_0|0|60", false);
        World.PressKey(KeyCode.Escape);
        World.EndSwap();
        World.Click(menu.pauseMenu.quitterButton);
        World.EndSwap();
        World.Click(menu.confirmQuitMenu.noButton);
        World.EndSwap();
        Assert.Same(menu.pauseMenu, menu.GetCurrentMenu());
        Assert.Same(gameController, GameController.GetInstance());
        Assert.False(gameSave.IsEmptySave());
        Assert.False(gameController.uiController.loadUI.gameObject.activeSelf);
        World.AssertNoException();
    }

    [Fact]
    public void BackFromTheSaveSlotsSelectsNoSave()
    {
        GameController gameController = World.BootToRootMenu();
        MainMenu menu = gameController.uiController.mainMenu;
        World.Click(menu.rootMenu.playButton);
        World.EndSwap();
        World.Click(menu.selectSaveMenu.backButton);
        World.EndSwap();
        Assert.Same(menu.rootMenu, menu.GetCurrentMenu());
        // Going back clears the selection, so no save is current.
        Assert.Null(gameController.GetPlaceController().GetGameSave());
        World.AssertNoException();
    }
}
