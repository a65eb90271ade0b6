/*
 * Shared desktop behaviour for the PC platform subclasses: it picks the input controller, maps the
 * stored quality and the system language to game settings, detects the connected gamepad family
 * through Rewired, and adapts the physics step to the measured frame rate. CreateInputController
 * must run before the Loop-driven UpdatePhysicStep, because it resets smoothFPS and records the
 * default fixed timestep that UpdatePhysicStep restores. Controller detection also drives the
 * unplugged-controller screen and the light colour of pads that expose a light extension. The last
 * colour sent is kept in previousColor, so it is resent only when it changes or the unplugged
 * screen was just closed.
 */
using Rewired;
using Rewired.ControllerExtensions;
using UnityEngine;
using UnityEngine.UI;

public abstract class AbstractPCPlateform : AbstractPlateform {
	
/// <summary>
/// Frame rate cap given to Application.targetFrameRate, and also the smoothed FPS threshold above
/// which SetQualityLevel forces quality level 2.
/// </summary>
private static int FPS_CAP = 540;
	/// <summary>
	/// Last light colour sent to a pad; white means none was sent or the next colour must be sent
	/// again.
	/// </summary>
	private Color previousColor;
	/// <summary>
	/// Exponentially smoothed frames per second, updated by UpdatePhysicStep.
	/// </summary>
	private float smoothFPS;
	/// <summary>
	/// Fixed timestep captured at input setup, restored when the smoothed rate drops to 100 or
	/// below.
	/// </summary>
	private float defaultPhysicStep;

	/// <summary>
	/// Also resets the frame-rate state, so calling it again restarts FPS smoothing from 0. A
	/// TestLauncher in the scene takes priority; otherwise defaultControllerType, set by
	/// GetCurrentPlateform or SetEndGameInfos, chooses mouse or pad.
	/// </summary>
	public override InputsController CreateInputController(Cursors cursors, Camera mainCamera) {
		TestLauncher launcher = FindObjectOfType<TestLauncher>();

		previousColor = Color.white;
		smoothFPS = 0;
		defaultPhysicStep = Time.fixedDeltaTime;
		Application.targetFrameRate = FPS_CAP;
		if (launcher == null) {
			if (defaultControllerType == InputsController.ControllerType.MOUSE) {
				return new MouseController(cursors, mainCamera);
			}
			else {
				return new PadController(cursors, mainCamera);
			}
		}
		else {
			return launcher.GetInputController(mainCamera);
		}		
	}
	/// <summary>
	/// Any stored quality other than the LOW or MEDIUM values, including out-of-range ones, yields
	/// HIGH.
	/// </summary>
	public override QualityController.QualityMode GetQualityMode() {
		switch (GetOptions().GetQuality()) {
			case (int)QualityController.QualityMode.LOW: return QualityController.QualityMode.LOW;
			case (int)QualityController.QualityMode.MEDIUM: return QualityController.QualityMode.MEDIUM;
			default: return QualityController.QualityMode.HIGH;
		}

	}

	public override void Clear() {

	}

	public override bool OpenVirtualKeyboard(RuneData runeData) {
		return false;
	}

	/// <summary>
	/// Languages not listed fall back to English.
	/// </summary>
	public override I18nType GetDefaultLanguage() {
		var language = I18nType.ENGLISH;			
		switch (Application.systemLanguage) {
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
		return true;
	}

	public override bool CanSwitchControllerType()
	{
		return true;
	}

	/// <summary>
	/// Only the first joystick in the player's list decides the result, since every branch inside
	/// the loop returns. Any detected pad hides the unplugged screen; with no joystick the screen
	/// is shown unless the main menu is waiting for a button press, and the type falls back to
	/// XBOX.
	/// </summary>
	protected InputsController.ControllerType GetControllerTypeRaw(Rewired.Player player, Place currentPlace) {
		GameController gameController = GameController.GetInstance();
		UnpluggedUI unpluggedUI = gameController.GetUIController().unpluggedUI;
		
		for (int i = 0; i < player.controllers.Joysticks.Count; i++)
		{
			var jostick = player.controllers.Joysticks[i];
			string controllerName = jostick.name.ToUpper();
			
			if (controllerName.Contains("SONY")) {				

				// Remember whether the unplugged screen was open, so the light colour is resent
				// after a reconnection even if it matches previousColor.
				bool transition = unpluggedUI.IsOpen();
				if (transition) {
					unpluggedUI.Hide();
				}
				
				if (currentPlace != null) {
					var extension = jostick.GetExtension<DualSenseExtension>();
			
					// Pads with the DualSense extension use the place's ps5Color, others its
					// psColor.
					var color = (extension!= null)?
						gameController.GetPlaceController().levelDefinition.GetPlaceColors(currentPlace).ps5Color :
						gameController.GetPlaceController().levelDefinition.GetPlaceColors(currentPlace).psColor;
					
					if (previousColor != color || transition) {
						// A pad with neither light extension resets previousColor to white, so a
						// later pad is coloured on first detection.
						if (extension == null) {
							var e = jostick.GetExtension<IDualShock4Extension>();
							if (e==null) {
								previousColor = Color.white;
							} else {
								e.SetLightColor(color);
								previousColor = color;
							}
						}
						else {
							extension.SetLightColor(color);
							previousColor = color;
						}
						
					}

				} else {
					// Outside a place no colour is set; white forces the next place colour to be
					// sent.
					previousColor = Color.white;
				}
				return InputsController.ControllerType.PS;
			} else if (controllerName.Contains("NINTENDO")) {
				if (unpluggedUI.IsOpen()) {
					unpluggedUI.Hide();
				}
				return InputsController.ControllerType.NINTENDO;
			} else {
				if (unpluggedUI.IsOpen()) {
					unpluggedUI.Hide();
				}
				return InputsController.ControllerType.XBOX;
			}
		}

		// No joystick at all: show the unplugged screen once, and reset the colour so it is
		// reapplied when a pad returns.
		if (!unpluggedUI.IsOpen() && !gameController.GetUIController().mainMenu.WaitPressButton()) {
			unpluggedUI.Show();
			previousColor = Color.white;
		}
		return InputsController.ControllerType.XBOX;		
	}

	public override bool CanLoadPlaceAsync()
	{
		return true;
	}

	/// <summary>
	/// Same first-joystick rule as GetControllerTypeRaw: returns the PS5 or PS4 image id depending
	/// on the DualSense extension, the literal 3 for NINTENDO names, and 1 otherwise or when no
	/// joystick is present.
	/// </summary>
	public override int GetControllerImageId(Rewired.Player player)
	{
		for (int i = 0; i < player.controllers.Joysticks.Count; i++)
		{
			var jostick = player.controllers.Joysticks[i];
			string controllerName = jostick.name.ToUpper();
			
			if (controllerName.Contains("SONY")) {				
				var extension = jostick.GetExtension<DualSenseExtension>();
				return extension!= null ? (int)InputsController.ImageType.PS5 : (int)InputsController.ImageType.PS4;
				
			} else if (controllerName.Contains("NINTENDO")) {
				return 3;
			} else {
				return 1;
			}
		}		
		return 1;
	}

	public override void UpdateImageOptionsSwitchPitcos(Image handheld, Image tabletopImg, Image docked)
	{
		handheld.gameObject.SetActive(false);
		tabletopImg.gameObject.SetActive(false);
		docked.gameObject.SetActive(false);
	}

	/// <summary>
	/// Goes through the platform controller's GetQualityMode, so any quality other than HIGH also
	/// forces a full reload.
	/// </summary>
	public override bool NeedReloadAllOnBackTitle() {
		//FR demo is limited to one run, so clearing data will clear it
		return (IsDemo() && GetDemoNbRunes() >= 0)
               || GameController.GetInstance().GetPlateformController().GetQualityMode() != QualityController.QualityMode.HIGH
			;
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
        return QualityController.GenerationLevel.GEN9;
    }

	public override void ResetVirtualKeyboard()
	{
	}

	public override void SetCursorVisibility(bool newVisibility)
	{
		Cursor.visible = newVisibility;
	}

	public override I18nPlateformType GetI18nPlateformType() {
		return I18nPlateformType.PC;
	}

	public override bool UseGenericPadForUnpluggedUI()
	{
		return false;
	}

	public override void DisplayAccountInfo(Text accountName, RawImage accountImage)
	{
		accountName.gameObject.SetActive(false);
		accountImage.gameObject.SetActive(false);
	}

	public override void SetQualityLevel(int qualityLevel)
	{
		// Above a smoothed 540 FPS the requested level is ignored and level 2 is used.
		if(smoothFPS > FPS_CAP) {
			QualitySettings.SetQualityLevel(2);
		} else {
			QualitySettings.SetQualityLevel(qualityLevel);
		}		
	}

	public override bool CanRetryUnlockAchievements()
	{
		return !IsDemo();
	}

	public override bool IsDemo()
	{
		return false;
	}

	/// <summary>
	/// Called from a subclass Loop each frame; skipped while the cutoff UI is transitioning.
	/// </summary>
	protected void UpdatePhysicStep() {
		GameController gc = GameController.GetInstance();
		if (gc != null && !gc.GetUIController().cutoffUI.IsOnTransition()) {
			var dt = Time.deltaTime;
			float currentFps = 1.0f / Time.deltaTime;
			// The Lerp weight is dt * 0.2; at 100 FPS (dt 0.01) from smoothFPS 0 the value moves
			// only to 0.2, so the average converges over several seconds.
			smoothFPS = Mathf.Lerp(smoothFPS, currentFps, dt * 0.2f);

			// At high rates the fixed step follows the frame time once the smoothed rate differs
			// from the physics rate by more than 100. With a fixed step of 0.02 (50 Hz), a
			// smoothed 144 differs by 94 and keeps it, while a smoothed 240 differs by 190 and
			// switches the step to the last frame's dt.
			if (smoothFPS > 100) {
				float currentDelta = Mathf.Abs(smoothFPS - (1.0f / Time.fixedDeltaTime));
				if (currentDelta < -200 || currentDelta > 100) {
					Time.fixedDeltaTime = dt;
					options.RefreshFPS(this);
				}
			} else {
				// At 100 FPS or below the recorded default step is restored, and the options are
				// refreshed only when it actually changes.
				if (defaultPhysicStep != Time.fixedDeltaTime) {
					Time.fixedDeltaTime = defaultPhysicStep;
					options.RefreshFPS(this);
				}
			}

		}
	}
}
