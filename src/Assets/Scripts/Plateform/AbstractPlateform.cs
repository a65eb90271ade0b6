/*
 * Base MonoBehaviour for every platform: it holds the shared options, a per-achievement unlock
 * cache and the default controller type, and declares the platform-specific hooks that subclasses
 * implement. GetCurrentPlateform finds or creates the instance and initialises it once, calling
 * Init so the subclass builds its options. OnGameLaunched then loads achievements from the options
 * and the subclass SDK. Achievements persist as a string with one character per entry, 'u' for
 * unlocked and 'l' otherwise, in the order of ACHIVEMENTS, which is also the index used by
 * AchievementType.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Video;

using System.Runtime.CompilerServices;

public abstract class AbstractPlateform : MonoBehaviour {

	/// <summary>
	/// Its length sizes achievementCache, so each AchievementType value cast to int must be below
	/// this count.
	/// </summary>
	protected static string[] ACHIVEMENTS = {
		"PROGRESS_FIRST_PAGE",
		"PROGRESS_N1",
		"PROGRESS_N2",
		"PROGRESS_N3",
		"PROGRESS_N4",
		"PROGRESS_N5",
		"PROGRESS_HALF_RUNES",
		"PROGRESS_ALL_RUNES",
		"END_BAD",
		"END_GOOD",
		"META_FIRST_LINK",
		"META_HALF_LINK",
		"META_ALL_LINK",
		"META_ALL_TERMINAL",
		"META_RESULT_1-4",
		"META_RESULT_1-2",
		"META_RESULT_1-3",
		"META_RESULT_2-3",
		"META_RESULT_2-4",
		"META_RESULT_3-4",
		"OPTIONNAL_PREACHER",
		"OPTIONNAL_BELL",
		"OPTIONNAL_WEAPONS",
		"OPTIONNAL_GAMES",
		"OPTIONNAL_AIRLINES"
	};

	protected AbstractOptions options;
	/// <summary>
	/// One flag per ACHIVEMENTS entry; null until GetCurrentPlateform allocates it.
	/// </summary>
	protected bool[] achievementCache;
	protected InputsController.ControllerType defaultControllerType;
	
	public abstract string GetAccountName();

	protected abstract bool LoadAllAchievementsInSdk();

	protected abstract void Init();

	public abstract void SetQualityLevel(int qualityLevel);

	public abstract void Loop();
	public abstract InputsController CreateInputController(Cursors cursors, Camera mainCamera);
	public abstract InputsController.ControllerType GetControllerType(Rewired.Player player, Place currentPlace);
	
	public abstract QualityController.QualityMode GetQualityMode();
	public abstract QualityController.GenerationLevel GetGenerationLevel();

	public abstract void Clear();
	public abstract bool OpenVirtualKeyboard(RuneData runeData);
	public abstract I18nType GetDefaultLanguage();

	public abstract bool IsLoggedOnSplashScreen();

	private AbstractSaveManager saveManager;
	/// <summary>
	/// Characters past the cache length are ignored and missing ones count as locked. If the SDK
	/// load reports a change, the merged cache is written back.
	/// </summary>
	protected void LoadAllAchievements()
	{
		if (!IsDemo()) {
			string achievementInfo = options.LoadAchivementsInfos(GetAccountName());
			char[] chars = achievementInfo.ToCharArray();
			for (int i = 0; i < achievementCache.Length; i++) {
				if (i < chars.Length) {
					achievementCache[i] = chars[i] == 'u';
				} else {
					achievementCache[i] = false;
				}
			}

			if (LoadAllAchievementsInSdk()) {
				SaveAchievements();
			}
		}
	}

	/// <summary>
	/// Resets the demo rune count to -1 before loading, so SetEndGameInfos must come after this
	/// call to keep its value.
	/// </summary>
	public void OnGameLaunched() {
		nbDemoRunes = -1;
		GetOptions().InitResolutionAndFPS(this);
		LoadAllAchievements();
	}

	protected abstract AbstractSaveManager GetDefaultSaveManager();

	/// <summary>
	/// Created by the subclass on the first call and reused afterwards.
	/// </summary>
	public AbstractSaveManager GetSaveManager() {
		if (saveManager == null) {
			saveManager = GetDefaultSaveManager();
		}
		return saveManager;
	}

	/// <summary>
	/// Throws IndexOutOfRangeException if the cast value is outside the cache.
	/// </summary>
	public bool IsUnlockAchievement (AchievementType achievementType) {
		return achievementCache[(int)achievementType];
	}

	/// <summary>
	/// Only a first unlock reaches the SDK and triggers a save; repeat calls and demo builds do
	/// nothing.
	/// </summary>
	public void UnlockAchievement(AchievementType achievementType) {
		if (!IsDemo()) {
			if (!achievementCache[(int)achievementType]) {
				achievementCache[((int)achievementType)] = true;
				UnlockAchievementInSDK(achievementType);
				SaveAchievements();
			}
		}
	}

	/// <summary>
	/// For example, a three-entry cache of true, false, true is saved as "ulu".
	/// </summary>
	protected void SaveAchievements() {
		if (!IsDemo()) {
			string achievementInfo = "";
			foreach (bool b in achievementCache) {
				if (b) {
					achievementInfo += "u";
				} else {
					achievementInfo += "l";
				}
			}
			options.SaveAchivementsInfos(GetAccountName(), achievementInfo, saveManager);
		}
	}

	public abstract bool CanQuitApplication();

	public abstract bool CanSwitchControllerType();

	/// <summary>
	/// The fallback instance is a SteamPlateform kept across scene loads. The null check on
	/// achievementCache makes the setup, including Init, run once per instance.
	/// </summary>
	public static AbstractPlateform GetCurrentPlateform() {
		var plateforms = FindObjectOfType<AbstractPlateform>();
		if (plateforms == null) {
			var gameObject = new GameObject("PlateformManager");
			plateforms = gameObject.AddComponent<SteamPlateform>();
			DontDestroyOnLoad(gameObject);
		}
		if (plateforms.achievementCache == null) {
			plateforms.achievementCache = new bool[ACHIVEMENTS.Length];
			for (int i = 0; i < plateforms.achievementCache.Length; i++) {
				plateforms.achievementCache[i] = false;
			}
			plateforms.defaultControllerType = InputsController.ControllerType.MOUSE;
			plateforms.nbDemoRunes = -1;
			plateforms.Init();
		}
		return plateforms;
	}
	public abstract bool NeedForcePause();
	public abstract AbstractOptions GetOptions();
	public abstract bool ReduceHatching();
	public abstract bool HasTouch();
	public abstract bool HasOptionVideo();
	protected abstract void UnlockAchievementInSDK(AchievementType achievementType);

	public bool IsEulaAccepted() {
		return options.IsEulaAccepted(GetAccountName());
	}
	public void FlagEulaAccepted() {
		options.FlagEulaAccepted(GetAccountName(), saveManager);
	}

	/// <summary>
	/// defaultControllerType is read by AbstractPCPlateform.CreateInputController to choose mouse
	/// or pad.
	/// </summary>
	public void SetEndGameInfos(int newDemoNbRunes, InputsController.ControllerType newDefaultControllerType) {
		nbDemoRunes = newDemoNbRunes;
		defaultControllerType = newDefaultControllerType;
	}

	private int nbDemoRunes;

	/// <summary>
	/// Outside demo builds this is always -1, whatever was stored.
	/// </summary>
	public int GetDemoNbRunes() {
		return IsDemo() ? nbDemoRunes : -1;
	}
	public abstract bool CanLoadPlaceAsync();

	public abstract int GetControllerImageId(Rewired.Player player);

	public abstract void UpdateImageOptionsSwitchPitcos(Image handheld, Image tabletopImg, Image docked);

    public abstract bool NeedReloadAllOnBackTitle();

	public abstract bool CanLaunchGame();

    public abstract void OnSplashScreenEnd();

    public abstract bool IsOnVirtualKeyboard();

    public abstract void OpenWebUrl(string url);

	public abstract void ResetVirtualKeyboard();

	public abstract void SetCursorVisibility(bool newVisibility);

	public abstract I18nPlateformType GetI18nPlateformType();

	public abstract bool UseGenericPadForUnpluggedUI();

	public abstract void DisplayAccountInfo(Text accountName, RawImage accountImage);

	public abstract bool CanRetryUnlockAchievements();

	public abstract bool IsDemo();

	public abstract void GetFullVersion();
}
