/*
 * Android implementation of the platform hooks: it uses touch input, the LOW quality mode and a
 * fixed MOUSE controller type, and has no achievement SDK, virtual keyboard, quitting or
 * controller switching. Options come from AndroidOptions, built in Init with the system language.
 * Saves go through a PCSaveManager created with an empty account name.
 */
using Rewired;
using Rewired.ControllerExtensions;
using UnityEngine;
using UnityEngine.UI;

public class AndroidPlateform : AbstractPlateform {
	/// <summary>
	/// Runs once from GetCurrentPlateform; options stays null until then.
	/// </summary>
	protected override void Init() {
		options = new AndroidOptions(GetDefaultLanguage());		
	}

	/// <summary>
	/// The empty account name means achievement and EULA keys are built from an empty id.
	/// </summary>
	public override string GetAccountName() {
		return "";
	}

	/// <summary>
	/// Reports no SDK changes, so LoadAllAchievements never re-saves after loading.
	/// </summary>
	protected override bool LoadAllAchievementsInSdk() {
		return false;
	}

	protected override AbstractSaveManager GetDefaultSaveManager() {
		return new PCSaveManager("");
	}

	public override InputsController CreateInputController(Cursors cursors, Camera mainCamera) {
		return new TouchController(cursors, mainCamera, false);
	}
	/// <summary>
	/// Always MOUSE whatever pads are connected, so no gamepad detection or unplugged screen runs
	/// here.
	/// </summary>
	public override InputsController.ControllerType GetControllerType(Rewired.Player player, Place currentPlace) {
		return InputsController.ControllerType.MOUSE;
	} 
	public override QualityController.QualityMode GetQualityMode() {
		return QualityController.QualityMode.LOW;
	}

	public override void Clear() {

	}

	public override bool OpenVirtualKeyboard(RuneData runeData) {
		return false;
	}

	/// <summary>
	/// Same mapping as AbstractPCPlateform; unlisted languages fall back to English.
	/// </summary>
	public override I18nType GetDefaultLanguage() {
		var language = I18nType.ENGLISH;

		switch (Application.systemLanguage)
		{
			case SystemLanguage.French:
				language = I18nType.FRENCH;
				break;
			case SystemLanguage.Spanish:
				language = I18nType.SPANISH_EUROPEAN;
				break;
			case SystemLanguage.Portuguese:
				language = I18nType.PORTUGUESE;
				break;
			case SystemLanguage.German:
				language = I18nType.GERMAN;
				break;
			case SystemLanguage.Italian:
				language = I18nType.ITALIAN;
				break;
			case SystemLanguage.ChineseSimplified:
				language = I18nType.CHINESE_SIMPLIFIED;
				break;
			case SystemLanguage.ChineseTraditional:
				language = I18nType.CHINESE_TRADITIONAL;
				break;
			case SystemLanguage.Japanese:
				language = I18nType.JAPANESE;
				break;
			case SystemLanguage.Korean:
				language = I18nType.KOREAN;
				break;
			case SystemLanguage.Russian:
				language = I18nType.RUSSIAN;
				break;
			case SystemLanguage.Czech:
				language = I18nType.CZESH;
				break;
			case SystemLanguage.Polish:
				language = I18nType.POLISH;
				break;
		}
		return language;
	}

	public override bool CanQuitApplication() {
		return false;
	}

	public override bool CanSwitchControllerType()
	{
		return false;
	}

	/// <summary>
	/// With no SDK call, UnlockAchievement still updates the cache and saves the string.
	/// </summary>
	protected override void UnlockAchievementInSDK(AchievementType achievementType) {

	}

	public override bool NeedForcePause() {
		return false;
	}

	public override AbstractOptions GetOptions()
	{
		return options;
	}

	public override bool ReduceHatching() {
		return true;
	}

	public override bool HasTouch()
	{
		return true;
	}
	public override bool HasOptionVideo() {
		return false;
	}

	public override bool CanLoadPlaceAsync()
	{
		return false;
	}

	public override int GetControllerImageId(Rewired.Player player)
	{
		return 0;
	}

	public override void UpdateImageOptionsSwitchPitcos(Image handheld, Image tabletopImg, Image docked)
	{
		handheld.gameObject.SetActive(false);
		tabletopImg.gameObject.SetActive(false);
		docked.gameObject.SetActive(false);
	}

	public override bool CanLaunchGame()
	{
		return true;
	}

	/// <summary>
	/// Empty frame hook, so the physics step keeps its default value.
	/// </summary>
	public override void Loop() {

	}

	public override bool NeedReloadAllOnBackTitle() {
		return false;
	}


    public override void OnSplashScreenEnd() {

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

	public override void ResetVirtualKeyboard() {

	}

	public override void SetCursorVisibility(bool newVisibility) {
	}

	/// <summary>
	/// Reuses the PC localisation variant.
	/// </summary>
	public override I18nPlateformType GetI18nPlateformType() {
		return I18nPlateformType.PC;
	}

	public override bool IsLoggedOnSplashScreen() {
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

	/// <summary>
	/// Applies the requested level directly, without the frame-rate override of
	/// AbstractPCPlateform.
	/// </summary>
	public override void SetQualityLevel(int qualityLevel)
	{
		QualitySettings.SetQualityLevel(qualityLevel);
	}

	public override bool CanRetryUnlockAchievements()
	{
		return true;
	}

	public override bool IsDemo()
	{
		return false;
	}

	public override void GetFullVersion()
	{
	}
}
