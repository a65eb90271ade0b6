/*
 * Stores player settings in Unity PlayerPrefs. The constructor reads each value with a default and
 * clamps it to its range, builds the list of offered resolutions, and applies volumes and screen
 * mode. Setters only change fields; nothing reaches PlayerPrefs until SaveOptions writes every key
 * and calls PlayerPrefs.Save. EULA acceptance and achievement info use per-account keys and are
 * saved immediately. The saveManager arguments go unused, so these values never pass through save
 * files.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerPrefOptions : AbstractOptions
{
    public const string SATURATION_KEY = "COS_SATURATION";
    public const string BRIGHTNESS_KEY = "COS_BRIGHTNESS";
    public const string HATCHING_KEY = "COS_HATCHING";
    public const string LOCK_30_FPS_KEY = "COS_LOCK_30_FPS";

    protected int saturation;
    protected int brightness;
    protected int hatching;
    protected int lock30FPS;

    public PlayerPrefOptions(I18nType defaultLanguage) : base()
    {
        Resolution[] nativeResolutions = Screen.resolutions;
        bool resolutionIsValid = false;
        // Clamping guards against stored values out of range: a language index of COUNT or more
        // becomes COUNT - 1, and a negative one becomes 0.
        this.i18n = (I18nType)Mathf.Clamp(PlayerPrefs.GetInt(LANGUAGE_KEY, (int)defaultLanguage), 0, (int)I18nType.COUNT - 1);
        this.vfx = Mathf.Clamp(PlayerPrefs.GetInt(VFX_KEY, 20), 0, 20);
        this.music = Mathf.Clamp(PlayerPrefs.GetInt(MUSIC_KEY, 20), 0, 20);
        this.volume = Mathf.Clamp(PlayerPrefs.GetInt(VOLUME_KEY, 20), 0, 20);
        this.radar = Mathf.Clamp(PlayerPrefs.GetInt(RADAR_KEY, (int)PlaceController.RadarMode.OFF), 0, (int)PlaceController.RadarMode.COUNT - 1);
        this.saturation = Mathf.Clamp(PlayerPrefs.GetInt(SATURATION_KEY, 20), 0, 20);
        // Sliders run from 0 to 20. Volumes and saturation default to full (20), and brightness
        // defaults to the midpoint (10).
        this.brightness = Mathf.Clamp(PlayerPrefs.GetInt(BRIGHTNESS_KEY, 10), 0, 20);
        this.hatching = Mathf.Clamp(PlayerPrefs.GetInt(HATCHING_KEY, (int)AbstractOptions.HatchingOption.FULL), 0, (int)AbstractOptions.HatchingOption.COUNT - 1);
        // Width and height are not clamped; instead they are checked against the native modes
        // below.
        this.height = PlayerPrefs.GetInt(RESOLUTION_HEIGHT_KEY, Screen.height);
        this.width = PlayerPrefs.GetInt(RESOLUTION_WIDTH_KEY, Screen.width);
        this.quality = Mathf.Clamp(PlayerPrefs.GetInt(QUALITY_KEY, (int)QualityController.QualityMode.HIGH), 0, (int)QualityController.QualityMode.COUNT - 1);
        // The 30 FPS lock and the window mode are each stored as 0 or 1.
        this.lock30FPS = Mathf.Clamp(PlayerPrefs.GetInt(LOCK_30_FPS_KEY, 0), 0, 1);

        this.windowMode = Mathf.Clamp(PlayerPrefs.GetInt(WINDOW_MODE_KEY, 0), 0, 1);
        // With no native mode list there is nothing to offer and no saved size can match, so the
        // current screen size is used.
        if (nativeResolutions == null)
        {
            this.availableResolutions = new AbstractOptions.CosResolution[0];
        }
        else
        {
            List<AbstractOptions.CosResolution> finalResolutions = new List<AbstractOptions.CosResolution>();
            foreach (Resolution nativeResolution in nativeResolutions)
            {
                AbstractOptions.CosResolution cosRes = new AbstractOptions.CosResolution(nativeResolution);
                // Entries equal to one already added, and modes under 768 pixels high, are left
                // out of the offered list. The saved size is still matched against every native
                // mode, including those left out.
                if (!finalResolutions.Contains(cosRes) && cosRes.height >= 768)
                {
                    finalResolutions.Add(cosRes);
                }
                if (cosRes.width == this.width && cosRes.height == this.height)
                {
                    resolutionIsValid = true;
                }
            }
            this.availableResolutions = finalResolutions.ToArray();
        }

        // Example: a saved 2560x1440 on a display with no such mode falls back to the current
        // Screen.width and Screen.height.
        if (!resolutionIsValid)
        {
            this.height = Screen.height;
            this.width = Screen.width;
        }
        // Applying here makes stored volumes and screen mode take effect as soon as the options
        // are built.
        UpdateVolumes();
        this.UpdateScreen();
    }

    protected override void SaveOptions(AbstractSaveManager saveManager)
    {
        PlayerPrefs.SetInt(LANGUAGE_KEY, (int)this.i18n);
        PlayerPrefs.SetInt(VFX_KEY, this.vfx);
        PlayerPrefs.SetInt(MUSIC_KEY, this.music);
        PlayerPrefs.SetInt(VOLUME_KEY, this.volume);
        PlayerPrefs.SetInt(RADAR_KEY, this.radar);
        PlayerPrefs.SetInt(SATURATION_KEY, this.saturation);
        PlayerPrefs.SetInt(BRIGHTNESS_KEY, this.brightness);
        PlayerPrefs.SetInt(HATCHING_KEY, this.hatching);
        PlayerPrefs.SetInt(RESOLUTION_HEIGHT_KEY, this.height);
        PlayerPrefs.SetInt(RESOLUTION_WIDTH_KEY, this.width);
        PlayerPrefs.SetInt(QUALITY_KEY, this.quality);
        PlayerPrefs.SetInt(LOCK_30_FPS_KEY, this.lock30FPS);
        PlayerPrefs.SetInt(WINDOW_MODE_KEY, this.windowMode);
        // Flushes to disk so the values survive a crash or a forced quit.
        PlayerPrefs.Save();
    }

    public override int GetSaturation()
    {
        return this.saturation;
    }

    public override int GetBrightness()
    {
        return this.brightness;
    }

    public override int GetHatching()
    {
        return this.hatching;
    }

    public override bool IsLock30FPS()
    {
        if (this.lock30FPS == 1)
        {
            return true;
        }
        return false;
    }

    public override void SetSaturation(int newSaturation)
    {
        this.saturation = newSaturation;
    }

    public override void SetBrightness(int newBrigthness)
    {
        this.brightness = newBrigthness;
    }

    public override void SetHatching(int newHatching)
    {
        this.hatching = newHatching;
    }

    public override void SetLock30FPS(bool newLock30FPS)
    {
        if (newLock30FPS)
        {
            this.lock30FPS = 1;
        }
        else
        {
            this.lock30FPS = 0;
        }
    }

    public override string LoadAchivementsInfos(string acccountId)
    {
        // Achievement info is one string per account key, empty when nothing was stored.
        return PlayerPrefs.GetString(GetAchivementsKey(acccountId), "");
    }

    public override void SaveAchivementsInfos(string acccountId, string achivementsInfos, AbstractSaveManager saveManager)
    {
        PlayerPrefs.SetString(GetAchivementsKey(acccountId), achivementsInfos);
        PlayerPrefs.Save();
    }

    protected override void InitResolution()
    {
        // Done in constructor
    }

    public override bool IsEulaAccepted(string acccountId)
    {
        // After clamping, any stored value other than 1 counts as not accepted, and a missing key
        // defaults to 0.
        return Mathf.Clamp(PlayerPrefs.GetInt(GeEulaKey(acccountId), 0), 0, 1) == 1;
    }

    public override void FlagEulaAccepted(string acccountId, AbstractSaveManager saveManager)
    {
        PlayerPrefs.SetInt(GeEulaKey(acccountId), 1);
        PlayerPrefs.Save();
    }

    public override void UpdateScreen()
    {
        int screenWidth = GetClampedWidth();
        int screenHeight = GetClampedHeight();
        // Mode 0 is borderless full-screen with the cursor confined to the window. Mode 1 is a
        // normal window with the cursor free.
        if (this.windowMode == 0)
        {
            Cursor.lockState = CursorLockMode.Confined;
            Screen.SetResolution(screenWidth, screenHeight, FullScreenMode.FullScreenWindow);
        }
        else
        {
            Cursor.lockState = CursorLockMode.None;
            Screen.SetResolution(screenWidth, screenHeight, FullScreenMode.Windowed);
        }
    }
}
