/*
 * Stores the Android option values in PlayerPrefs, one integer key per option, each clamped on
 * load to the range from 0 to its maximum. Achievement strings and the EULA flag use per-account
 * keys and are flushed to disk immediately. Resolution handling is empty, and the screen size is
 * read from Screen at construction.
 */
using UnityEngine;

public class AndroidOptions : AbstractOptions {

    public const string SATURATION_KEY = "COS_SATURATION";
    public const string BRIGHTNESS_KEY = "COS_BRIGHTNESS";
    public const string HATCHING_KEY = "COS_HATCHING";
    protected int saturation;
    protected int brightness;
    protected int hatching;

    /// <summary>
    /// Defaults are the caller's language, 20 for audio and saturation, 10 for brightness, 1 for
    /// hatching and 0 for radar. UpdateVolumes runs last so the loaded levels take effect.
    /// </summary>
    public AndroidOptions(I18nType defaultLanguage) {
        this.i18n = (I18nType)LoadOption(LANGUAGE_KEY, (int)defaultLanguage, (int)I18nType.COUNT - 1);
        this.vfx = LoadOption(VFX_KEY, 20, 20);
        this.music = LoadOption(MUSIC_KEY, 20, 20);
        this.volume = LoadOption(VOLUME_KEY, 20, 20);
        this.radar = LoadOption(RADAR_KEY, 0, (int)PlaceController.RadarMode.COUNT - 1);
        this.saturation = LoadOption(SATURATION_KEY, 20, 20);
        this.brightness = LoadOption(BRIGHTNESS_KEY, 10, 20);
        this.hatching = LoadOption(HATCHING_KEY, 1, 1);
        this.availableResolutions = new CosResolution[0];
        this.height = Screen.height;
        this.width = Screen.width;
        UpdateVolumes();
    }

    /// <summary>
    /// A stored value of 25 with a maximum of 20 loads as 20, and -3 loads as 0.
    /// </summary>
    private int LoadOption(string optionName, int defaultValue, int maxValue) {
        return Mathf.Clamp(PlayerPrefs.GetInt(optionName, defaultValue), 0, maxValue);
    }
    /// <summary>
    /// Writes each value without calling PlayerPrefs.Save, unlike the achievement and EULA methods.
    /// </summary>
    protected override void SaveOptions(AbstractSaveManager saveManager) {
        PlayerPrefs.SetInt(LANGUAGE_KEY, (int)this.i18n);
        PlayerPrefs.SetInt(VFX_KEY, this.vfx);
        PlayerPrefs.SetInt(MUSIC_KEY, this.music);
        PlayerPrefs.SetInt(VOLUME_KEY, this.volume);
        PlayerPrefs.SetInt(RADAR_KEY, this.radar);
        PlayerPrefs.SetInt(SATURATION_KEY, this.saturation);
        PlayerPrefs.SetInt(BRIGHTNESS_KEY, this.brightness);
        PlayerPrefs.SetInt(HATCHING_KEY, this.hatching);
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

    /// <summary>
    /// The 30 FPS lock is always reported as on, and SetLock30FPS ignores changes.
    /// </summary>
    public override bool IsLock30FPS()
    {
        return true;
    }

    /// <summary>
    /// Setters store values unclamped; the range is enforced only on the next load.
    /// </summary>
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

    }

	/// <summary>
	/// Returns an empty string when nothing is stored, which AbstractPlateform reads as every
	/// achievement locked.
	/// </summary>
	public override string LoadAchivementsInfos(string acccountId) {
		return PlayerPrefs.GetString(GetAchivementsKey(acccountId), "");
	}

	public override void SaveAchivementsInfos(string acccountId, string achivementsInfos, AbstractSaveManager saveManager) {
		PlayerPrefs.SetString(GetAchivementsKey(acccountId), achivementsInfos);
		PlayerPrefs.Save();
	}

	protected override void InitResolution()
    {
    }

    /// <summary>
    /// Any stored value other than 1, after clamping to 0 or 1, counts as not accepted.
    /// </summary>
    public override bool IsEulaAccepted(string acccountId)
	{
        return Mathf.Clamp(PlayerPrefs.GetInt(GeEulaKey(acccountId), 0), 0, 1) == 1;
	}

    public override void FlagEulaAccepted(string acccountId, AbstractSaveManager saveManager)
	{
        PlayerPrefs.SetInt(GeEulaKey(acccountId), 1);
        PlayerPrefs.Save();
	}
    public override void UpdateScreen() {
        ClampFullScreenResolution();
    }
}
