/*
 * A tab button for the terminal tab bar that shows a selected or unselected sprite. When clicked
 * while not selected, it plays a sound and asks the terminal UI to switch to its tab type. Hover
 * and roll behaviour come from the RollButtonUI base through InitRoll and LoopRoll.
 */
using UnityEngine;
using UnityEngine.UI;

public class TerminalOngletButtonUI : RollButtonUI
{
  public Image buttonImg;
  public Sprite selectedSprite;
  public Sprite unSelectedSprite;
  public TerminalUI.TerminalOngletType newType;

  private bool selected;

  public void Init()
  {
    this.gameObject.SetActive(true);

    this.selected = false;

    this.buttonImg.sprite = this.unSelectedSprite;

    this.InitRoll();
  }

  public void Loop()
  {
    this.LoopRoll();
  }

  public void Resume(bool newSelected)
  {
    this.selected = newSelected;

    if (selected)
    {
      this.buttonImg.sprite = this.selectedSprite;
    } else
    {
      this.buttonImg.sprite = this.unSelectedSprite;
    }
    // Resetting the hover flag and overlay avoids a stale highlight after the selection changes.
    this.over.gameObject.SetActive(false);
    this.isOver = false;
  }

  public override void CheckClick()
  {
    GameController gameController = GameController.GetInstance();
    InputsController inputsController = gameController.GetInputsController();

    // The tab that is already selected ignores clicks. So do clicks while the journal is open or
    // the cursor is off.
    if (!this.selected && gameController.GetJournal().IsClosed() && !inputsController.IsCursorOff() && inputsController.OnUiClic())
    {
      gameController.PlayGlobalSound("Play_generic_valid", false);
      gameController.GetUIController().GetTerminalUI().SelectOnglet(this.newType);
    }
  }

  public override bool IsDisplayed()
  {
    // The selected tab reports itself as not displayed, the same condition CheckClick uses.
    return !this.selected && GameController.GetInstance().GetJournal().IsClosed();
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
    return !GameController.GetInstance().GetInputsController().IsDragging();
  }

  public bool IsSelected()
  {
    return this.selected;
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
