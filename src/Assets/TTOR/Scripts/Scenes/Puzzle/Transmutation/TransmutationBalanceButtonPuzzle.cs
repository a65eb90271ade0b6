/*
 * Drives one toggle button of the transmutation balance. Each UI click flips pushed, moves the
 * button mesh, sets its light and reports the click to the puzzle. TryLaunchPowder starts the
 * powder of a pushed button, whose StopAction later launches the arm, and sets the weight
 * indicator by comparing weightSum with weightSolution. An optional ActionInteractive gates this:
 * unless it is null or in state 2, the light shows 1 and a launch attempt plays the error instead.
 * On pads the button also acts as a rune tip, showing its LookRune tooltip, outline and journal
 * entry.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class TransmutationBalanceButtonPuzzle : AbstractPuzzleElement, AbstractPostEffectMaskMesh, AbstractRuneTip
{
    public MeshRenderer overMesh;
    /// <summary>
    /// The value pushed takes on every Init and Resume.
    /// </summary>
    public bool initialPushed;
    public TransmutationBalanceLightPuzzle lightPuzzle;
    /// <summary>
    /// Optional gate; null counts the same as state 2.
    /// </summary>
    public ActionInteractive state;
    public TransmutationBalancePowderPuzzle powder;
    /// <summary>
    /// Compared with the weightSum given to TryLaunchPowder: a match sets weightIndicator to 1,
    /// otherwise 0.
    /// </summary>
    public int weightSolution;
    public InvisibleSwitch weightIndicator;
    public LookRune lookRune;

    bool pushed;

    public void Init(AbstractPuzzle newPuzzle)
    {
        InitPuzzleElement(newPuzzle);
        pushed = initialPushed;
        powder.Init();
        // Refresh runs last so the mesh and the light reflect pushed after setup.
        Refresh();
    }

    public void Resume()
    {
        pushed = initialPushed;
        lightPuzzle.Resume();
        powder.Resume();
        // Refresh follows lightPuzzle.Resume, which sets the light to 0, so the light ends
        // matching pushed.
        Refresh();
    }

    public override void OnEnter()
    {
        if (IsDisplayed())
        {
            GameController controller = GameController.GetInstance();
            InputsController input = controller.GetInputsController();
            // On pads the rune tooltip appears on hover, and DrawOnFX and TryOpenJournal also use
            // the rune; with a mouse none of this happens.
            if (input.GetControllerType() != InputsController.ControllerType.MOUSE)
            {
                controller.GetUIController().toolTipUI.EnterRune(lookRune);
            }

            input.EnterUI(this);
            PostEffectMaskRenderer.AddBloom(this);
        }
    }

    public override bool AutoExit(bool forceExit)
    {
        GameController controller = GameController.GetInstance();
        if (controller.GetInputsController().GetControllerType() != InputsController.ControllerType.MOUSE)
        {
            controller.GetUIController().toolTipUI.ExitRune(lookRune);
        }
        controller.GetInputsController().ExitUI(this);
        // Removes the bloom added in OnEnter; it runs whether or not OnEnter added it.
        PostEffectMaskRenderer.RemoveBloom(this);
        return true;
    }

    public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
    {
        GameController controller = GameController.GetInstance();
        // Skipped outside the game or when there is no overMesh.
        if (controller.IsInGame() && overMesh != null)
        {
            commandBuffer.DrawRenderer(overMesh, controller.GetUIController().outlineBloomMat, 0);
            if (controller.GetInputsController().GetControllerType() != InputsController.ControllerType.MOUSE)
            {
                lookRune.DrawOnFX(commandBuffer, isBloom);
            }
        }
    }

    public override InteractiveCursorType GetCursorType()
    {
        return InteractiveCursorType.BUTTON;
    }

    public override void CheckClick()
    {
        if (IsDisplayed() && GameController.GetInstance().GetInputsController().OnUiClic())
        {
            // pushed flips and Refresh runs before the puzzle is told, so GetState already returns
            // the new value during ClicOnElement.
            pushed = !pushed;
            Refresh();
            puzzle.ClicOnElement(puzzleElementId);
            PlaySound(0);
        }
    }

    public bool TryLaunchPowder(int weightSum)
    {
        // Not pushed returns false with no effect. Pushed with the gate open launches the powder
        // and returns true. Pushed with the gate shut plays the light error and returns false.
        // With weightSolution 7, a weightSum of 7 sets the indicator to 1, and 5 sets it to 0.
        if (pushed)
        {
            if(state == null || state.GetState() == 2)
            {
                powder.LaunchAction();
                if(weightIndicator != null)
                {
                    if(weightSolution == weightSum)
                    {
                        weightIndicator.ForceState(1, false);
                    }
                    else
                    {
                        weightIndicator.ForceState(0, false);
                    }
                }
                return true;
            }
            else
            {
                lightPuzzle.LaunchError();
                return false;
            }
        }
        return false;
    }

    public override bool TryOpenJournal()
    {
        GameController controller = GameController.GetInstance();
        if (controller.GetInputsController().GetControllerType() != InputsController.ControllerType.MOUSE)
        {
            controller.GetJournal().OpenJournal(new SpeechLine[] { lookRune.GetSpeechLine() }, 0, 0, null, true, null, JournalPnjRappelType.PNJ);
            return true;
        }
        return false;
    }

    public override bool IsDisplayed()
    {
        // Clicks are ignored while the puzzle reports an action running.
        return !puzzle.IsOnAction();
    }

    public bool OnlyOneFrame()
    {
        return false;
    }

    public override int GetState()
    {
        if (!pushed)
        {
            return 0;
        }
        return 1;
    }

    public override bool IsOnAction()
    {
        // Busy while the powder or its arm runs, or while the light error plays.
        return powder.IsOnAction() || lightPuzzle.IsOnAction();
    }

    public override int GetNbState()
    {
        return 2;
    }

    protected override bool IsActiveRune()
    {
        return false;
    }

    public override ItemReceiver GetItemReceiver()
    {
        return null;
    }

    public override bool CanBeUsedByPlayer()
    {
        return IsDisplayed();
    }

    public override bool DisplayCursor()
    {
        return false;
    }

    public override Vector3 GetCursorWorldPosition()
    {
        return transform.position;
    }

    public void ForceState(int state)
    {
        // Any positive state means pushed; 0 and negatives mean released.
        pushed = state > 0;
        Refresh();
    }

    public void Refresh()
    {
        if (pushed)
        {
            // A pushed button sits 0.05 units in along local z. Its light is 2 when the gate is
            // open and 1 when it is shut.
            overMesh.transform.localPosition = new Vector3(0, 0, -0.05f);
            if (state == null || state.GetState() == 2)
            {
                lightPuzzle.SetState(2);
            }
            else
            {
                lightPuzzle.SetState(1);
            }
        }
        else
        {
            overMesh.transform.localPosition = Vector3.zero;
            lightPuzzle.SetState(0);
        }
    }

    /// <summary>
    /// The rune-tip members forward to lookRune, except IsKeyRune, which returns false.
    /// </summary>
    public int[] GetRunes()
    {
        return lookRune.GetRunes();
    }
    public LanguageData GetLanguage()
    {
        return lookRune.GetLanguage();
    }
    public LanguageType GetLanguageType()
    {
        return lookRune.GetLanguageType();
    }
    public Vector3 GetPosition()
    {
        return lookRune.GetPosition();
    }
    public string GetTranslation(I18nType type)
    {
        return lookRune.GetTranslation(type);
    }
    public bool IsKeyRune()
    {
        return false;
    }
    public SpeechLine GetSpeechLine()
    {
        return lookRune.GetSpeechLine();
    }
}
