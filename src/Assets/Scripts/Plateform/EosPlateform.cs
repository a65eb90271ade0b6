/*
 * PC platform variant whose SDK setup is empty and whose account name is always empty. Saves
 * therefore go to the account remembered under PREVIOUS_EOS_ACCOUNT in PlayerPrefs, or to an empty
 * one. Options come from PlayerPrefOptions, and controller detection and the per-frame physics
 * step come from AbstractPCPlateform.
 */
using Rewired;
using UnityEngine;

using UnityEngine.UI;

using System;

public class EosPlateform : AbstractPCPlateform {
	protected override void Init() {
		InitSDK();
		options = new PlayerPrefOptions(GetDefaultLanguage());
	}
	
	public void InitSDK() {
		
	}
	
	public override string GetAccountName() {
		return "";
	}

	protected override bool LoadAllAchievementsInSdk() {
		return false;
	}

	/// <summary>
	/// A non-empty account name is remembered for later sessions; an empty one falls back to the
	/// last remembered name.
	/// </summary>
	protected override AbstractSaveManager GetDefaultSaveManager() {
		var accountName = GetAccountName();
		if (accountName.Equals("")) {
			return new PCSaveManager(PlayerPrefs.GetString(PREVIOUS_ACCOUNT_KEY, ""));
		}
		PlayerPrefs.SetString(PREVIOUS_ACCOUNT_KEY, accountName);

		return new PCSaveManager(accountName);
	}

	const string PREVIOUS_ACCOUNT_KEY = "PREVIOUS_EOS_ACCOUNT";

	protected override void UnlockAchievementInSDK(AchievementType achievementType) {
	}

	public override bool NeedForcePause() {
		return false;
	}

	public override AbstractOptions GetOptions()
	{
		return options;
	}

	public override InputsController.ControllerType GetControllerType(Rewired.Player player, Place currentPlace) {
		return GetControllerTypeRaw(player, currentPlace);
	}

	public override bool ReduceHatching() {
		return false;
	}

	public override bool HasTouch()
	{
		return false;
	}
	public override bool HasOptionVideo() {
		return true;
	}

	public override bool CanLaunchGame()
	{
		return true;
	}

	/// <summary>
	/// Must run every frame for the physics step to follow the frame rate.
	/// </summary>
	public override void Loop() {
		
		UpdatePhysicStep();
	}

	public override bool IsLoggedOnSplashScreen() {
		return true;
	}

	/// <summary>
	/// Opens a fixed web address in the system browser.
	/// </summary>
	public override void GetFullVersion()
	{
		Application.OpenURL("https://store.epicgames.com/fr/p/chants-of-sennaar");
	}
}
