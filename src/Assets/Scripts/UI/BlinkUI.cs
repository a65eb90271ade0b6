/*
 * Runs a full-screen blink transition whose animator trigger, and for some types a global sound,
 * is chosen by the type stored through SetBlinkType. Play shows the object and fires the trigger.
 * Each Loop pushes the public blurIntensity and timeRate values into the game time scale, the
 * animator speed and the camera blur. Stop hides the object and restores neutral time and blur.
 * OnScreenBlack and OnAnimationEnd only forward to the UI controller's cutoffUI, whose own Loop
 * later calls LaunchTransition to fire the End trigger.
 */
using UnityEngine;

/**
 * Effet de clignement des yeux
 */
public class BlinkUI : MonoBehaviour, AbstractCutoff
{
    public Animator blinkAnimator;
    /// <summary>
    /// Reset to 0 by Init, Play and Stop; any value written between Play and Stop is applied on the
    /// next Loop, but only when quality mode is HIGH.
    /// </summary>
    public float blurIntensity;
    /// <summary>
    /// Read on every Loop and clamped to 0.1..1 before use, so values above 1 never speed up the
    /// game.
    /// </summary>
    public float timeRate;
    private BlinkType blinkType;
    /// <summary>
    /// Source of the Glich integer sent with the SIMU trigger; created once in Init with 5.
    /// </summary>
    private ShuffleInt glichRandom;

    /**
     * Initialise le clignement
     */
    public void Init()
    {
        // Deactivated first so IsActive reports false until Play is called.
        gameObject.SetActive(false);
        glichRandom = new ShuffleInt(5);
        // DEFAULT is not one of the named cases in Play, so a Play without SetBlinkType takes the
        // default branch with the generic blink sound and Default trigger.
        blinkType = BlinkType.DEFAULT;
        blurIntensity = 0.0f;
        timeRate = 1.0f;
    }

    /**
     * Change le type de cutoff
     */
    public void SetBlinkType(BlinkType newBlinkType)
    {
        // Only stored here; the type takes effect at the next Play and is never reset by Play or
        // Stop, so it carries over to later blinks.
        blinkType = newBlinkType;
    }

    /**
     * Démmare le cut
     */
    public void Play()
    {
        gameObject.SetActive(true);
        // Neutral values are applied before the trigger fires, so no slowdown or blur left over
        // from a previous blink shows on the first frame.
        blurIntensity = 0.0f;
        timeRate = 1.0f;
        UpdateBlurAndTime();
        switch (blinkType)
        {
            case BlinkType.INTRO:
                blinkAnimator.SetTrigger("Intro");
                break;
            case BlinkType.WAKE_UP:
                blinkAnimator.SetTrigger("WakeUp");
                break;
            case BlinkType.HAND_GRAB:
                GameController.GetInstance().PlayGlobalSound("Play_detection_lvl1_gameOver");
                blinkAnimator.SetTrigger("HandGrab");
                break;
            case BlinkType.TELEPORT:
                blinkAnimator.SetTrigger("Teleport");
                break;
            case BlinkType.GUERRIER:
                GameController.GetInstance().PlayGlobalSound("Play_detection_lvl2_gameOver");
                blinkAnimator.SetTrigger("Guerrier");
                break;
            case BlinkType.MONSTRE:
                GameController.GetInstance().PlayGlobalSound("Play_monster_attaque");
                blinkAnimator.SetTrigger("Monstre");
                break;
            case BlinkType.WAKE_UP_END:
                blinkAnimator.SetTrigger("WakeUpEnd");
                break;
            case BlinkType.FACADE:
                GameController.GetInstance().PlayGlobalSound("Play_level3_ejection");
                // FACADE plays its own sound but reuses the Default animation trigger.
                blinkAnimator.SetTrigger("Default");
                break;
            case BlinkType.ELECTROCUTE:
                blinkAnimator.SetTrigger("Electrocute");
                break;
            case BlinkType.INTRO_SIMU:
                blinkAnimator.SetTrigger("IntroSimu");
                break;
            case BlinkType.SIMU:
                GameController.GetInstance().PlayGlobalSound("Play_simu_transition_glitch");
                blinkAnimator.SetTrigger("Simu");
                // The Glich integer is set right after the Simu trigger, so the animator sees both
                // values together.
                blinkAnimator.SetInteger("Glich", glichRandom.Next());
                break;
            case BlinkType.SIMU_END:
                GameController.GetInstance().PlayGlobalSound("Play_simu_endGlitch");
                blinkAnimator.SetTrigger("SimuEnd");
                break;
            case BlinkType.ELECTROCUTE_SERVER:
                blinkAnimator.SetTrigger("ElectrocuteServeur");
                break;
            case BlinkType.WAKE_UP_GLICH:
                GameController.GetInstance().PlayGlobalSound("Play_simu_transition_glitch");
                blinkAnimator.SetTrigger("WakeUpGlich");
                break;
            case BlinkType.WAKE_UP_FALSE_END:
                blinkAnimator.SetTrigger("WakeUpFalseEnd");
                break;
            case BlinkType.STONE_FALL:
                blinkAnimator.SetTrigger("StoneFall");
                break;
            case BlinkType.SIMU_END_MONSTER:
                GameController.GetInstance().PlayGlobalSound("Play_simu_transition_glitch");
                blinkAnimator.SetTrigger("SimuEndMonster");
                break;
            // Handles DEFAULT and any enum value not listed above.
            default:
                GameController.GetInstance().PlayGlobalSound("Play_placeTransition_blink");
                blinkAnimator.SetTrigger("Default");
                break;
        }
    }

    /**
     * Arrête le clignement et remet le temps et le blur à zero
     */
    public void Stop()
    {
        gameObject.SetActive(false);
        blurIntensity = 0.0f;
        timeRate = 1.0f;
        // Applies timeScale 1 and blur 0 at once, because Loop is no longer the one restoring
        // them.
        UpdateBlurAndTime();
    }

    /**
     * Appelé à la mise à jour
     */
    public void Loop()
    {
        UpdateBlurAndTime();
    }

    /**
     * Update la vitesse et le blur du cutoff
     */
    public void UpdateBlurAndTime()
    {
        GameController gameController = GameController.GetInstance();
        // When the inputs controller forces the time scale, neither Time.timeScale nor animator
        // speed is changed here; the blur below is still applied.
        if (!gameController.GetInputsController().ForceTimeScale())
        {
            float currentTimeRate;
            if (gameController.GetPauseController().InPause())
            {
                // While paused, the time scale is forced to 1 and the animator speed keeps
                // whatever it was last set to.
                currentTimeRate = 1.0f;
            }
            else
            {
                currentTimeRate = Mathf.Clamp(timeRate, 0.1f, 1.0f);
                // Speed is the inverse of the time scale. For example, timeRate 0.5 gives
                // timeScale 0.5 and speed 2, and timeRate 0.02 is clamped to 0.1, giving speed 10.
                // The 0.1 floor keeps the divisor above zero.
                blinkAnimator.speed = 1.0f / currentTimeRate;
            }
            Time.timeScale = currentTimeRate;
        }
        // Blur is only driven on HIGH quality; every other mode forces intensity 0, even
        // mid-blink.
        if(gameController.GetPlateformController().GetQualityMode() == QualityController.QualityMode.HIGH)
        {
            gameController.GetCameraController().GetBlur().SetIntensity(blurIntensity);
        }
        else
        {
            gameController.GetCameraController().GetBlur().SetIntensity(0.0f);
        }
    }

    /**
     * Indique si le cutoff est démarré
     */
    public bool IsActive()
    {
        // Uses activeSelf, so the answer ignores whether parent objects are active.
        return gameObject.activeSelf;
    }

    /**
     * Déclenché lors de la capture du screenShot
     */
    public void OnScreenBlack()
    {
        GameController.GetInstance().GetUIController().cutoffUI.OnScreenBlack();
    }

    /**
     * Déclenché lors de l'arrêt de l'animation de passage entre les deux lieux
     */
    public void OnAnimationEnd()
    {
        GameController.GetInstance().GetUIController().cutoffUI.OnAnimationEnd();
    }

    /**
     * Lance la fin de l'effet de clignement
     */
    public void LaunchTransition()
    {
        // Fired by CutoffUI once the target place is loaded and any camera wait has elapsed.
        blinkAnimator.SetTrigger("End");
    }

}
