/*
 * Desktop platform backed by Steam. When the Steam API is up, it records the user's Steam id and
 * registers callbacks for stats, achievements, the overlay and Steam Input. The id serves as both
 * account name and save folder, and an empty id means every SDK call is skipped. Achievements are
 * merged both ways between the local cache and Steam. Overlay activation becomes a one-shot pause
 * request, and Steam Input refines pads that Rewired reports as Xbox.
 */
using Rewired;
using Steamworks;
using UnityEngine;

public class SteamPlateform : AbstractPCPlateform
{
	private const uint STEAM_APP_ID = 0;

	/// <summary>
	/// Callback handles are held in fields so the registrations last as long as this object.
	/// </summary>
	protected Callback<UserStatsReceived_t> synchroStatAchievement;
	protected Callback<UserStatsStored_t> saveStat;
	protected Callback<UserAchievementStored_t> saveAchievement;
	protected Callback<GameOverlayActivated_t> overlayCallback;
	protected Callback<SteamInputDeviceConnected_t> steamInputDeviceConnected;
	protected Callback<SteamInputDeviceDisconnected_t> steamInputDeviceDisconnected;
	protected Callback<SteamInputConfigurationLoaded_t> steamInputConfigurationLoaded;

	private string steamUserId;
	private bool overlayActivated;

	protected override void Init()
	{
		InitSDK();
		options = new PlayerPrefOptions(GetDefaultLanguage());
	}

	private void InitSDK()
	{
		if (SteamManager.Initialized)
		{
			synchroStatAchievement = Callback<UserStatsReceived_t>.Create(OnSynchroStatAchievement);
			saveStat = Callback<UserStatsStored_t>.Create(OnSaveStat);
			saveAchievement = Callback<UserAchievementStored_t>.Create(OnSaveAchievement);
			overlayCallback = Callback<GameOverlayActivated_t>.Create(OnOverlayCallback);
			overlayActivated = false;
			// A non-empty id marks the SDK as usable; IsSdkInitialized and CanLaunchGame test it.
			this.steamUserId = SteamUser.GetSteamID().m_SteamID.ToString().Trim();
			if (SteamInput.Init(false))
			{
				SteamInput.EnableDeviceCallbacks();
			}
			steamInputDeviceConnected = Callback<SteamInputDeviceConnected_t>.Create(OnSteamInputDeviceConnected);
			steamInputDeviceDisconnected = Callback<SteamInputDeviceDisconnected_t>.Create(OnSteamInputDeviceDisconnected);
			steamInputConfigurationLoaded = Callback<SteamInputConfigurationLoaded_t>.Create(OnSteamInputConfigurationLoaded);
		}
		else
		{
			this.steamUserId = "";
		}
	}

	public override string GetAccountName()
	{
		if (this.steamUserId.Equals(""))
		{
			return "";
		}
		return "Steam_" + this.steamUserId;
	}

	protected override bool LoadAllAchievementsInSdk()
	{
		bool foundSyncAchiviements = false;
		if (IsSdkInitialized())
		{
			bool requireSyncStore = false;
			// ACHIVEMENTS is indexed by cache position, so both must list achievements in the same
			// order. A failed lookup counts as locked.
			for (int i = 0; i < this.achievementCache.Length; i++)
			{
				if (!SteamUserStats.GetAchievement(ACHIVEMENTS[i], out bool isUnlockedOnSteam))
				{
					isUnlockedOnSteam = false;
				}

				// Example: cache [true,false] with Steam [false,true] sets achievement 0 on Steam
				// and copies achievement 1 into the cache. It then stores stats once and returns
				// true.
				if (this.achievementCache[i])
				{
					if (!isUnlockedOnSteam)
					{
						SteamUserStats.SetAchievement(ACHIVEMENTS[i]);
						requireSyncStore = true;
					}
				}
				else if (isUnlockedOnSteam)
				{
					this.achievementCache[i] = isUnlockedOnSteam;
					foundSyncAchiviements = true;
				}
			}

			if (requireSyncStore)
			{
				SteamUserStats.StoreStats();
			}
		}
		// True only when the local cache gained an unlock from Steam.
		return foundSyncAchiviements;
	}

	private bool IsSdkInitialized()
	{
		return !this.steamUserId.Equals("") && SteamManager.Initialized;
	}

	protected override AbstractSaveManager GetDefaultSaveManager()
	{
		string accountName = GetAccountName();
		// Without a Steam user, the last known account is reused so saves stay in the same folder.
		// If none was ever recorded, the empty name selects the Local folder.
		if (accountName.Equals(""))
		{
			return new PCSaveManager(PlayerPrefs.GetString("PREVIOUS_STEAM_ACCOUNT",""));
		}
		PlayerPrefs.SetString("PREVIOUS_STEAM_ACCOUNT", accountName);
		return new PCSaveManager(accountName);
	}

	public void OnSynchroStatAchievement(UserStatsReceived_t callback)
	{
	}

	public void OnSaveStat(UserStatsStored_t callback)
	{
	}

	public void OnSaveAchievement(UserAchievementStored_t callback)
	{
	}

	public void OnOverlayCallback(GameOverlayActivated_t callback)
	{
		// Closing the overlay sets the flag back to false, which clears a pause request not yet
		// taken.
		this.overlayActivated = callback.m_bActive == 1;
	}

	public void OnSteamInputDeviceConnected(SteamInputDeviceConnected_t callback)
	{
	}

	public void OnSteamInputDeviceDisconnected(SteamInputDeviceDisconnected_t callback)
	{
	}

	public void OnSteamInputConfigurationLoaded(SteamInputConfigurationLoaded_t callback)
	{
	}

	protected override void UnlockAchievementInSDK(AchievementType achievementType)
	{
		if (IsSdkInitialized())
		{
			// Stats are stored right away so each unlock reaches Steam on its own.
			SteamUserStats.SetAchievement(ACHIVEMENTS[(int)achievementType]);
			SteamUserStats.StoreStats();
		}
	}

	public override bool NeedForcePause()
	{
		// Reading the flag consumes it, so one overlay opening yields a single forced pause.
		if (this.overlayActivated)
		{
			this.overlayActivated = false;
			return true;
		}
		return false;
	}

	public override AbstractOptions GetOptions()
	{
		return this.options;
	}

	public override InputsController.ControllerType GetControllerType(Player player, Place currentPlace)
	{
		InputsController.ControllerType controllerType = base.GetControllerTypeRaw(player, currentPlace);
		//Using inputs, try to see if connected xbox pad is in fact PS or Nintendo
		if (controllerType == InputsController.ControllerType.XBOX && IsSdkInitialized())
		{
			// There is room for 16 handles, but only the first connected controller decides the
			// type. Types outside the PlayStation and Switch families keep Rewired's answer.
			InputHandle_t[] handles = new InputHandle_t[16];
			SteamInput.GetConnectedControllers(handles);
			ESteamInputType type = SteamInput.GetInputTypeForHandle(handles[0]);
			switch (type)
			{
				case ESteamInputType.k_ESteamInputType_PS3Controller:
				case ESteamInputType.k_ESteamInputType_PS4Controller:
				case ESteamInputType.k_ESteamInputType_PS5Controller:
					return InputsController.ControllerType.PS;
				case ESteamInputType.k_ESteamInputType_SwitchJoyConPair:
				case ESteamInputType.k_ESteamInputType_SwitchJoyConSingle:
				case ESteamInputType.k_ESteamInputType_SwitchProController:
					return InputsController.ControllerType.NINTENDO;
			}
		}
		return controllerType;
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
		// Retries SDK setup each time launch is requested, and allows launch only once a Steam
		// user id is obtained.
		if (this.steamUserId.Equals(""))
		{
			InitSDK();
			return !this.steamUserId.Equals("");
		}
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
		try
		{
			// Opens the store page in the Steam overlay. If that call throws, the store page opens
			// in the default browser instead.
			SteamFriends.ActivateGameOverlayToStore(new AppId_t(){m_AppId = STEAM_APP_ID}, EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
		}
		catch (System.Exception)
		{
			Application.OpenURL("https://store.steampowered.com/app/YOUR_STEAM_APP_ID/Chants_of_Sennaar/");
		}
	}
}
