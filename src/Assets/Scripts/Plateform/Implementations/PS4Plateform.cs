/*
 * PlayStation platform with a pad-only input controller, English as default language, high
 * quality, and options kept by PS4Options over a PS4SaveManager. Most capability queries return
 * fixed answers. GetControllerType, polled with the current place, drives the disconnected-pad
 * screen and recolors the pad light bar to match the place. It caches the last color so the light
 * is only written on change. The isOnPS5 flag, set false in Init, picks the PS4 or PS5 variant of
 * light color, controller image and generation level.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class PS4Plateform : AbstractPlateform
{
    /// <summary>
    /// Last light bar color sent to the pad. White means unknown and forces the next call that has
    /// a place to write the color again.
    /// </summary>
    private Color previousColor;
    private bool isOnPS5;

    protected override void Init()
    {
        this.isOnPS5 = false;
        options = new PS4Options(GetDefaultLanguage(), GetSaveManager());
    }

    public override string GetAccountName()
    {
        return "";
    }

    protected override bool LoadAllAchievementsInSdk()
    {
        return false;
    }

    protected override AbstractSaveManager GetDefaultSaveManager()
    {
        return new PS4SaveManager();
    }

    public override InputsController CreateInputController(Cursors cursors, Camera mainCamera)
    {
        // Starting from white means the first place seen always gets its color pushed to the pad.
        this.previousColor = Color.white;
        return new PadController(cursors, mainCamera);
    }

    public override InputsController.ControllerType GetControllerType(Player player, Place currentPlace)
    {
        GameController gameController = GameController.GetInstance();
        UnpluggedUI unpluggedUI = gameController.GetUIController().unpluggedUI;
        // Only the first joystick is considered, because the loop body returns on its first pass.
        // Any connected pad counts as a PS pad.
        foreach (Joystick joystick in player.controllers.Joysticks)
        {
            bool isShowing = unpluggedUI.IsOpen();
            // A pad is present, so the disconnected screen is closed. isShowing keeps that fact so
            // the light bar is refreshed for the pad that just came back.
            if (isShowing)
            {
                unpluggedUI.Hide();
            }
            if (currentPlace != null)
            {
                Color expectedColor;
                if (this.isOnPS5)
                {
                    expectedColor = gameController.GetPlaceController().levelDefinition.GetPlaceColors(currentPlace).ps5Color;
                }
                else
                {
                    expectedColor = gameController.GetPlaceController().levelDefinition.GetPlaceColors(currentPlace).psColor;
                }
                // Example: entering a red place with previousColor white sets red. Later calls in
                // that place skip the write until the color differs or the pad reconnects.
                if (previousColor != expectedColor || isShowing)
                {
                    Rewired.ControllerExtensions.IDualShock4Extension dualshockController = joystick.GetExtension<Rewired.ControllerExtensions.IDualShock4Extension>();
                    if (dualshockController == null)
                    {
                        // Without a DualShock 4 extension no color can be set, so the cache resets
                        // and the next call tries again.
                        this.previousColor = Color.white;
                    }
                    else
                    {
                        dualshockController.SetLightColor(expectedColor);
                        this.previousColor = expectedColor;
                    }
                }
            }
            else
            {
                this.previousColor = Color.white;
            }
            return InputsController.ControllerType.PS;
        }
        // With no joystick, the disconnected screen is shown unless the main menu is waiting for a
        // button press. The type still reports PS.
        if (!unpluggedUI.IsOpen() && !gameController.GetUIController().mainMenu.WaitPressButton())
        {
            unpluggedUI.Show();
            this.previousColor = Color.white;
        }
        return InputsController.ControllerType.PS;
    }

    public override void Clear()
    {
    }

    public override bool OpenVirtualKeyboard(RuneData runeData)
    {
        return false;
    }

    public override QualityController.QualityMode GetQualityMode()
    {
        return QualityController.QualityMode.HIGH;
    }

    public override I18nType GetDefaultLanguage()
    {
        return I18nType.ENGLISH;
    }

    public override bool CanQuitApplication()
    {
        return false;
    }

    public override bool CanSwitchControllerType()
    {
        return false;
    }

    protected override void UnlockAchievementInSDK(AchievementType achievementType)
    {
    }

    public override bool NeedForcePause()
    {
        return false;
    }

    public override AbstractOptions GetOptions()
    {
        return this.options;
    }

    public override bool ReduceHatching()
    {
        return false;
    }

    public override bool HasTouch()
    {
        return false;
    }

    public static bool IsDocked()
    {
        return false;
    }

    public override bool HasOptionVideo()
    {
        return false;
    }

    public override bool CanLoadPlaceAsync()
    {
        return false;
    }

    public override int GetControllerImageId(Player player)
    {
        if (this.isOnPS5)
        {
            return (int)InputsController.ImageType.PS5;
        }
        return (int)InputsController.ImageType.PS4;
    }

    public override void UpdateImageOptionsSwitchPitcos(Image handheld, Image tabletopImg, Image docked)
    {
    }

    public override bool CanLaunchGame()
    {
        return true;
    }

    public override void Loop()
    {
    }

    public override bool NeedReloadAllOnBackTitle()
    {
        // True only when IsDemo is true and GetDemoNbRunes is zero or more. A negative rune count
        // means no reload.
        return this.IsDemo() && !(GetDemoNbRunes() < 0);
    }

    public override void OnSplashScreenEnd()
    {
        // Replaces the options made in Init with a new instance built against the current save
        // manager.
        options = new PS4Options(GetDefaultLanguage(), GetSaveManager());
    }

    public override bool IsOnVirtualKeyboard()
    {
        return false;
    }

    public override void ResetVirtualKeyboard()
    {
    }

    public override void OpenWebUrl(string url)
    {
        Application.OpenURL(url);
    }

    public override QualityController.GenerationLevel GetGenerationLevel()
    {
        if (this.isOnPS5)
        {
            return QualityController.GenerationLevel.GEN9;
        }
        return QualityController.GenerationLevel.GEN8;
    }

    public void OnApplicationQuit()
    {
    }

    public override void SetCursorVisibility(bool newVisibility)
    {
    }

    public override I18nPlateformType GetI18nPlateformType()
    {
        return I18nPlateformType.PS;
    }

    public override bool IsLoggedOnSplashScreen()
    {
        return true;
    }

    public override bool UseGenericPadForUnpluggedUI()
    {
        return true;
    }

    public override void DisplayAccountInfo(Text accountName, RawImage accountImage)
    {
        accountName.gameObject.SetActive(false);
        accountImage.gameObject.SetActive(false);
    }

    public override void SetQualityLevel(int qualityLevel)
    {
    }

    public override bool CanRetryUnlockAchievements()
    {
        return false;
    }

    public override bool IsDemo()
    {
        return false;
    }

    public override void GetFullVersion()
    {
    }
}
