/*
 * One destination button on the travel tab, linked to a target terminal. Resume decides whether
 * the button is shown, which is when it is the current terminal or its target has been found, and
 * marks the current one. Display updates the linked indicators. Clicking the button either leaves
 * the current spot or teleports the player to the target terminal's portal.
 */
using UnityEngine;
using UnityEngine.UI;

public class TerminalTravelButtonUI : RollButtonUI
{
  public Image buttonImg;
  public Sprite selectedSprite;
  public Sprite unSelectedSprite;
  public Sprite hiddenSprite;
  public TerminalDefinition terminalTarget;
  public Image here;
  public Image linkedOff;
  public Image linkedOn;

  private bool selected;
  private bool displayed;

  public void Init()
  {
    this.gameObject.SetActive(true);

    this.selected = false;

    this.buttonImg.sprite = this.unSelectedSprite;

    this.InitRoll();
  }

  public void Loop()
  {
    if (this.gameObject.activeSelf)
    {
      this.LoopRoll();
    }
  }

  public void Resume(bool newSelected)
  {
    this.selected = newSelected;

    // The current terminal always shows. Other targets keep the hidden sprite until they are
    // found.
    if (selected || this.terminalTarget.IsFound())
    {
      this.buttonImg.sprite = this.unSelectedSprite;
      this.displayed = true;
    } else
    {
      this.buttonImg.sprite = this.hiddenSprite;
      this.displayed = false;
    }

    this.here.gameObject.SetActive(this.selected);
    this.Display();
  }

  public void Display()
  {
    // The indicators need both images. Found and solved shows linkedOn, found and unsolved shows
    // linkedOff, and not found shows neither.
    if (this.linkedOff != null && this.linkedOn != null)
    {
      if (this.terminalTarget.IsFound())
      {
        if (this.terminalTarget.IsEnd())
        {
          this.linkedOff.gameObject.SetActive(false);
          this.linkedOn.gameObject.SetActive(true);
        }
        else
        {
          this.linkedOff.gameObject.SetActive(true);
          this.linkedOn.gameObject.SetActive(false);
        }
      }
      else
      {
        this.linkedOff.gameObject.SetActive(false);
        this.linkedOn.gameObject.SetActive(false);
      }
    }
    if (this.displayed)
    {
      // Roll state is rebuilt only for buttons that are shown.
      this.InitRoll();
    }
  }

  public override void CheckClick()
  {
    GameController gameController = GameController.GetInstance();
    InputsController inputsController = gameController.GetInputsController();

    if (this.displayed && gameController.GetJournal().IsClosed() && !inputsController.IsCursorOff() && inputsController.OnUiClic())
    {
      HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();
      // Clicking the current terminal, or any terminal in the demo, just leaves the current spot
      // instead of travelling.
      if (this.selected || gameController.GetPlateformController().IsDemo())
      {
        humanoid.GetCurrentSpot().Quit(humanoid);
      }
      else
      {
        gameController.PlayGlobalSound("Play_generic_valid", false);

        // The selected sprite is set before the teleport spot is built from the player's position,
        // the target portal and the current terminal interactive.
        this.buttonImg.sprite = this.selectedSprite;

        // teleportation
        humanoid.ChangeSpot(new TeleportationSpot(humanoid.GetAgentPosition(), this.terminalTarget.portal, gameController.GetUIController().GetTerminalUI().GetTerminalInteractive()), false, true, false);
      }
    }
  }

  public override bool IsDisplayed()
  {
    return this.displayed && GameController.GetInstance().GetJournal().IsClosed();
  }

  public override InteractiveCursorType GetCursorType()
  {
    return InteractiveCursorType.BUTTON;
  }

  public override AbstractRuneTip GetRuneTip()
  {
    return null;
  }

  public override bool CanOver()
  {
    // Hidden buttons cannot be hovered, and no button can be hovered while dragging.
    return this.displayed && !GameController.GetInstance().GetInputsController().IsDragging();
  }

  public override bool ForceCusorOn()
  {
    return false;
  }

  public override string GetOverSoundEvent()
  {
    return "Play_generic_hover";
  }

  public override bool DisplayToolTip()
  {
    return false;
  }
}
