/*
 * Desktop platform with no storefront account. Settings live in PlayerPrefs through
 * PlayerPrefOptions, and saves go through a PCSaveManager built with an empty account name.
 * Achievements are never sent to an SDK, and the controller type comes straight from the base
 * class's raw detection. Loop only advances the physics step, and GetFullVersion opens the store
 * page in the default browser.
 */
using Rewired;
using UnityEngine;

public class PCPlateform : AbstractPCPlateform
{
    protected override void Init()
    {
        this.options = new PlayerPrefOptions(GetDefaultLanguage());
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
        // An empty account name makes PCSaveManager use the Local folder and derive its key from
        // the passphrase alone.
        return new PCSaveManager("");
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

    public override InputsController.ControllerType GetControllerType(Player player, Place currentPlace)
    {
        return GetControllerTypeRaw(player, currentPlace);
    }

    public override bool ReduceHatching()
    {
        return false;
    }

    public override bool HasTouch()
    {
        return false;
    }

    public override bool HasOptionVideo()
    {
        return true;
    }

    public override bool CanLaunchGame()
    {
        return true;
    }

    public override void Loop()
    {
        UpdatePhysicStep();
    }

    public override bool IsLoggedOnSplashScreen()
    {
        return true;
    }

    public override void GetFullVersion()
    {
        Application.OpenURL("https://store.steampowered.com/app/YOUR_STEAM_APP_ID/Chants_of_Sennaar/");
    }
}
