/*
 * Keeps console option values in one text file of key=value lines, read and written through an
 * AbstractSaveManager. The constructor parses the file into a dictionary and loads each option
 * with a clamp. SaveOptions rebuilds the whole file from the current fields, so every save,
 * including an achievement update, rewrites all options. The EULA flag, and the achievement string
 * when CanSaveAchivementInfo allows it, are stored in the same file under keys built from an empty
 * account id, so all accounts share them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;

public abstract class AsbtractConsoleOptions : AbstractOptions
{
	public const string SATURATION_KEY = "COS_SATURATION";
	public const string BRIGHTNESS_KEY = "COS_BRIGHTNESS";
	public const string HATCHING_KEY = "COS_HATCHING";
	protected int saturation;
	protected int brightness;
	protected int hatching;

	protected bool eulaAccepted;

	protected string achivementsInfos;

	private const string OPTIONS_FILE_NAME = "cos_settings.cos";
	public AsbtractConsoleOptions(I18nType defaultLanguage, AbstractSaveManager saveManager) {
		bool useBackup;
		// Lines are split on '\n'; a line without '=' is skipped, and text after a second '=' is
		// dropped. A key appearing twice makes Dictionary.Add throw ArgumentException.
		var fileContents = saveManager.LoadFile(OPTIONS_FILE_NAME, out useBackup).Split('\n');
		Dictionary<string, string> values = new Dictionary<string, string>();
		foreach (string element in fileContents) {
			var parsedElement = element.Split('=');
			if (parsedElement.Length >= 2) {
				values.Add(parsedElement[0], parsedElement[1]);
			}
		}
		this.i18n = (I18nType) this.LoadOption(LANGUAGE_KEY, (int)defaultLanguage, (int)I18nType.COUNT - 1, values);
		this.vfx = LoadOption(VFX_KEY, 20, 20, values);
		this.music = LoadOption(MUSIC_KEY, 20, 20, values);
		this.volume = LoadOption(VOLUME_KEY, 20, 20, values);
		this.radar = LoadOption(RADAR_KEY, 0, (int)PlaceController.RadarMode.COUNT - 1, values);
		this.saturation = LoadOption(SATURATION_KEY, 20, 20, values);
		this.brightness = LoadOption(BRIGHTNESS_KEY, 10, 20, values);
		this.hatching = LoadOption(HATCHING_KEY, (int)AbstractOptions.HatchingOption.FULL, (int)AbstractOptions.HatchingOption.COUNT - 1, values);

		// Stored as 0 or 1; other values are clamped, so 5 also counts as accepted.
		this.eulaAccepted = LoadOption(GeEulaKey(""), 0, 1, values) == 1;
		// Without permission the stored string is ignored even if it is present.
		if (!CanSaveAchivementInfo() || !values.TryGetValue(GetAchivementsKey(""), out achivementsInfos)) {
			achivementsInfos = "";
		}

		this.availableResolutions = new CosResolution[0];
		UpdateVolumes();
	}

	/// <summary>
	/// Missing keys and non-integer text give the unclamped default; a parsed value is clamped, so
	/// "COS_SATURATION=25" loads as 20 and -4 loads as 0.
	/// </summary>
	private int LoadOption(string optionName, int defaultValue, int maxValue, Dictionary<string,string> values) {
		if (values.TryGetValue(optionName, out string parsedValue)) {
			if (int.TryParse(parsedValue, out int value)) {
				return Mathf.Clamp(value, 0, maxValue);
			}
			return defaultValue;
		}
		return defaultValue;
	}
	/// <summary>
	/// Builds one line per option, such as "COS_SATURATION=20\n", and replaces the file in a single
	/// SaveFile call.
	/// </summary>
	protected override void SaveOptions(AbstractSaveManager saveManager) {
		StringBuilder saveBuilder = new StringBuilder();

		BuildOptionSave(LANGUAGE_KEY, (int)this.i18n, saveBuilder);
		BuildOptionSave(VFX_KEY, this.vfx, saveBuilder);
		BuildOptionSave(MUSIC_KEY, this.music, saveBuilder);
		BuildOptionSave(VOLUME_KEY, this.volume, saveBuilder);
		BuildOptionSave(RADAR_KEY, this.radar, saveBuilder);
		BuildOptionSave(SATURATION_KEY, this.saturation, saveBuilder);
		BuildOptionSave(BRIGHTNESS_KEY, this.brightness, saveBuilder);
		BuildOptionSave(HATCHING_KEY, this.hatching, saveBuilder);
		BuildOptionSave(GeEulaKey(""), this.eulaAccepted ? 1 : 0, saveBuilder );

		if (CanSaveAchivementInfo()) {
			BuildOptionSave(GetAchivementsKey(""), achivementsInfos, saveBuilder);
		}

		saveManager.SaveFile(OPTIONS_FILE_NAME, saveBuilder.ToString());
	}

	private void BuildOptionSave(string optionName, int optionValue, StringBuilder saveBuilder) {
		BuildOptionSave(optionName, optionValue.ToString(), saveBuilder);
	}
	 private void BuildOptionSave(string optionName, string optionValue, StringBuilder saveBuilder) {
		saveBuilder.Append(optionName);
		saveBuilder.Append("=");
		saveBuilder.Append(optionValue);
		saveBuilder.Append("\n");
	}

    protected abstract bool CanSaveAchivementInfo();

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
	/// Setters do not clamp; the range is enforced only when the file is next read.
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

	/// <summary>
	/// Ignores the requested lock.
	/// </summary>
	public override void SetLock30FPS(bool newLock30FPS)
	{

	}

	/// <summary>
	/// Ignores the account id and returns the single stored string.
	/// </summary>
	public override string LoadAchivementsInfos(string acccountId) {
		return this.achivementsInfos;
	}

	/// <summary>
	/// Calls SaveOptions, so options changed in memory are persisted too; when saving is not
	/// allowed, the string is neither kept nor saved.
	/// </summary>
	public override void SaveAchivementsInfos(string acccountId, string newAchivementsInfos, AbstractSaveManager saveManager) {
		if (CanSaveAchivementInfo()) {
			this.achivementsInfos = newAchivementsInfos;
			SaveOptions(saveManager);
		}
	}

	public override void UpdateScreen()
	{
		ClampFullScreenResolution();
	}
}
