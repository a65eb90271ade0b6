/*
 * Supplies the Switch answers to the game's platform queries. Init builds SwitchOptions from the
 * save manager, and OnSplashScreenEnd rebuilds them when that manager reports a demo save. Docked
 * play is detected only by a screen height above 800 pixels. The same test picks the quality mode
 * and decides which docked or portable settings SwitchOptions uses. Controller images are chosen
 * from the joystick names Rewired reports. Touch, virtual keyboard, quitting and SDK achievements
 * are reported as absent.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class SwitchPlateform : AbstractPlateform
{
    protected override void Init()
    {
        options = new SwitchOptions(GetDefaultLanguage(), GetSaveManager());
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
        // Saves go through a PCSaveManager built with an empty argument.
        return new PCSaveManager("");
    }
    
    public override InputsController CreateInputController(Cursors cursors, Camera mainCamera)
    {
        return new PadController(cursors, mainCamera);
    }

    public override InputsController.ControllerType GetControllerType(Rewired.Player player, Place currentPlace)
    {
        // Returns SWITCH in every case, whether or not a joystick without (L) or (R) in its name
        // is found.
        foreach (var joystick in player.controllers.Joysticks)
        {
            if(!joystick.name.Contains("(L)") && !joystick.name.Contains("(R)"))
            {
                return InputsController.ControllerType.SWITCH;
            }
        }
        return InputsController.ControllerType.SWITCH;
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
        // Uses the same 800-pixel test as IsDocked: docked gets MEDIUM and handheld gets LOW.
        return Screen.height > 800 ? QualityController.QualityMode.MEDIUM : QualityController.QualityMode.LOW;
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
        return options;
    }

    public override bool ReduceHatching()
    {
        return true;
    }

    public override bool HasTouch()
    {
        return false;
    }

    public static bool IsDocked()
    {
        // Example: a height of 1080 reads as docked and 720 as portable. Saturation, brightness
        // and hatching in SwitchOptions follow this value, and it is read fresh on every call.
        return Screen.height > 800;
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
        // Joysticks are checked in order on their upper-cased names. The first name containing
        // DUAL, (L) or (R) gives 4. Otherwise the first name without CONSOLE gives 5. If every
        // name contains CONSOLE, or there are no joysticks, the result is 6.
        foreach (var joystick in player.controllers.Joysticks)
        {
            var joystickName = (joystick.name).ToUpper();
            if (joystickName.Contains("DUAL") || joystickName.Contains("(L)") || joystickName.Contains("(R)"))
            {
                return 4;
            }
            else if (!joystickName.Contains("CONSOLE"))
            {
                return 5;
            }
        }

        return 6;
    }

    public override void UpdateImageOptionsSwitchPitcos(Image handheld, Image tabletopImg, Image docked)
    {
        if (IsDocked())
        {
            handheld.gameObject.SetActive(false);
            tabletopImg.gameObject.SetActive(false);
            docked.gameObject.SetActive(true);
        }
        else
        {
            // In portable mode, id 6 shows the handheld image and any other id shows the tabletop
            // image; exactly one of the three images ends up active.
            int controllerImageId = GameController.GetInstance().GetInputsController().GetControllerImageId();
            if (controllerImageId == 6)
            {
                handheld.gameObject.SetActive(true);
                tabletopImg.gameObject.SetActive(false);
                docked.gameObject.SetActive(false);
            }
            else
            {
                handheld.gameObject.SetActive(false);
                tabletopImg.gameObject.SetActive(true);
                docked.gameObject.SetActive(false);
            }
        }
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
        return true;
    }

    /// <summary>
    /// Rebuilds the options from the save manager when it reports a demo save, replacing the ones
    /// built in Init.
    /// </summary>
    public override void OnSplashScreenEnd()
    {
        if (GetSaveManager().HasLoadDemoSave())
        {
            options = new SwitchOptions(GetDefaultLanguage(), GetSaveManager());
        }
    }

    public override bool IsOnVirtualKeyboard()
    {
        return false;
    }

    public override void OpenWebUrl(string url)
    {
        Application.OpenURL(url);
    }

    public override QualityController.GenerationLevel GetGenerationLevel()
    {
        return QualityController.GenerationLevel.GEN8_LOW;
    }

    public override void ResetVirtualKeyboard()
    {
        
    }
    public override void SetCursorVisibility(bool newVisibility)
    {
        
    }

    public override I18nPlateformType GetI18nPlateformType()
    {
        return I18nPlateformType.SWITCH;
    }

    public override bool IsLoggedOnSplashScreen()
    {
        return true;
    }

    public override bool UseGenericPadForUnpluggedUI()
    {
        return true;
    }

    /// <summary>
    /// Hides both the account name and the picture; GetAccountName returns an empty string on this
    /// platform.
    /// </summary>
    public override void DisplayAccountInfo(Text accountName, RawImage accountImage)
    {
        accountName.gameObject.SetActive(false);
        accountImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Passes the level straight to Unity's QualitySettings.
    /// </summary>
    public override void SetQualityLevel(int qualityLevel)
    {
        QualitySettings.SetQualityLevel(qualityLevel);
    }

    public override bool CanRetryUnlockAchievements()
    {
        return false;
    }

    public override bool IsDemo()
    {
        return false;
    }

    public override void GetFullVersion() { }
}
