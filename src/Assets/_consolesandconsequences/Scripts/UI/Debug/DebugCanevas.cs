/*
 * Shows an on-screen debug overlay with screen resolution, quality mode, a smoothed frame rate,
 * physics rate, anti-aliasing and shadow settings, and the first gamepad's name. A shortcut
 * toggles it while in game, and D-pad left and right cycle AA quality and shadow resolution.
 * DisplayException switches it into an error state that freezes the overlay and shows the
 * exception text instead.
 */
using Rewired;
using Rewired.ControllerExtensions;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DebugCanevas : MonoBehaviour
{
    public Text resolution;
    public Text optimMode;
    public Text frameRate;

    /// <summary>
    /// Exponentially smoothed frames-per-second value, seeded from the first frame's delta in
    /// Start.
    /// </summary>
    private float previousFPS;
    private Player player;
    /// <summary>
    /// Once set by DisplayException, LateUpdate stops writing to the texts so the error message
    /// stays visible.
    /// </summary>
    private bool onError = false;
    private bool displayed;
    private string padInfos;

    public void Start()
    {
        previousFPS = 1f / Time.deltaTime;
        player = null;
        onError = false;
        displayed = true;

        Display();
    }

    /// <summary>
    /// Applies the visibility to the three texts and, when shown, rebuilds padInfos; the break at
    /// the end of the loop means only the first joystick is described.
    /// </summary>
    private void Display()
    {
        resolution.gameObject.SetActive(displayed);
        optimMode.gameObject.SetActive(displayed);
        frameRate.gameObject.SetActive(displayed);

        if (displayed)
        {
            if (player == null)
            {
                player = ReInput.players.GetPlayer(0);
            }

            padInfos = "\n";
            foreach (Joystick joystick in player.controllers.Joysticks)
            {
                padInfos += joystick.name;

                if (joystick.GetExtension<DualSenseExtension>() != null)
                {
                    padInfos += " - DualSense Extension available";
                }

                if (joystick.GetExtension<IDualShock4Extension>() != null)
                {
                    padInfos += " - DualShock4 Extension available";
                }

                break;
            }
        }
    }

    public void LateUpdate()
    {
        if (!onError)
        {
            GameController gameController = GameController.GetInstance();
            if (gameController != null)
            {
                // Toggling happens only in game; hiding also stops the FPS smoothing, so
                // previousFPS resumes from its old value when shown again.
                if (gameController.IsInGame() && gameController.GetInputsController().IsShortcutPrev())
                {
                    displayed = !displayed;
                    Display();
                }

                if (displayed)
                {
                    if (player == null)
                    {
                        player = ReInput.players.GetPlayer(0);
                    }

                    QualityController qualityController = gameController.GetQualityController();
                    AbstractPlateform plateformController = gameController.GetPlateformController();
                    if (qualityController != null)
                    {
                        if (gameController.IsInGame())
                        {
                            // The else-if means a single frame changes at most one setting, with
                            // left taking priority.
                            if (player.GetButtonDown("DPadLeft"))
                            {
                                qualityController.SwitchAAQuality();
                            }
                            else if (player.GetButtonDown("DPadRight"))
                            {
                                qualityController.SwitchShadowResolution();
                            }
                        }


                        resolution.text = Screen.width + "x" + Screen.height + " - " + plateformController.GetQualityMode().ToString();
                        switch (plateformController.GetGenerationLevel())
                        {
                            case QualityController.GenerationLevel.GEN8_LOW:
                                resolution.text += " (Gen8Low)";
                                break;

                            case QualityController.GenerationLevel.GEN8:
                                resolution.text += " (Gen8)";
                                break;
                        }

                        if (gameController.GetPlateformController().GetOptions().IsLock30FPS())
                        {
                            // Lerp with t equal to deltaTime, or eight times it, acts as
                            // exponential smoothing: at 60 FPS, deltaTime is about 0.0167, so the
                            // unlocked case moves about 13% toward the current rate each frame and
                            // the 30 FPS lock case about 3%.
                            previousFPS = Mathf.Lerp(previousFPS, 1f / Time.deltaTime, Time.deltaTime);
                        }
                        else
                        {
                            previousFPS = Mathf.Lerp(previousFPS, 1f / Time.deltaTime, Time.deltaTime * 8f);
                        }

                        // The int cast truncates to two decimals, e.g. 59.876 becomes 5987 and
                        // then 59.87; the switch then pads "60" to "60.00" and "59.5" to "59.50",
                        // while other lengths are left as they are.
                        string fpsText = ((int)(previousFPS * 100f) / 100f).ToString();
                        switch (fpsText.Length)
                        {
                            case 2:
                                fpsText += ".00";
                                break;

                            case 4:
                                fpsText += "0";
                                break;
                        }

                        // The physics rate is the inverse of the fixed timestep, e.g. 0.02 seconds
                        // gives 50.
                        frameRate.text = fpsText + " FPS\n" + (1f / Time.fixedDeltaTime).ToString() + " PHYSIC FPS";
                        optimMode.text = "AA : " + qualityController.GetAAQuality() + " \\ Shadow : " + qualityController.GetShadowResolution().ToString() + padInfos;
                    }
                }
            }
        }
    }

    /// <summary>
    /// With no overlay in the scene the exception is rethrown; otherwise the message, exception
    /// text and stack trace replace the optimMode text.
    /// </summary>
    public static void DisplayException(string message, Exception e)
    {
        DebugCanevas debugCanevas = FindObjectOfType<DebugCanevas>();

        if (debugCanevas == null)
        {
            throw e;
        }

        debugCanevas.onError = true;
        debugCanevas.optimMode.text = message + "\n" + e.Message + "\n" + e.StackTrace;
    }
}
