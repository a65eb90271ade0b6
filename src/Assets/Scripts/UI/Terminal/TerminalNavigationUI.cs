/*
 * Manages the terminal's tab bar: the terminal number badge, the travel, status and link tab
 * buttons, and the previous and next hints for pads. Resume sets the number and clears the tab
 * selection while the bar is hidden. Display shows the bar with the status tab marked.
 * SelectOnglet moves that marker, and Loop updates the buttons and hints each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class TerminalNavigationUI : MonoBehaviour
{
  public GameObject numeroRoot;
  public Image numeroImg;
  public Sprite[] numeroSprites;
  public TerminalOngletButtonUI travelButton;
  public TerminalOngletButtonUI statusButton;
  public TerminalOngletButtonUI linkButton;
  public Image prevMenu;
  public Sprite[] prevMenuSprites;
  public Image nextMenu;
  public Sprite[] nextMenuSprites;
  public GameObject ongletPadPrevMask;
  public GameObject ongletPadNextMask;

  private bool selected;

  public void Init()
  {
    this.selected = false;

    this.travelButton.Init();
    this.statusButton.Init();
    this.linkButton.Init();

    this.gameObject.SetActive(false);
    
    this.numeroRoot.SetActive(true);
    this.ongletPadPrevMask.gameObject.SetActive(false);
    this.ongletPadNextMask.gameObject.SetActive(false);
  }

  public void Resume(int terminalNumero)
  {
    this.selected = false;

    // numeroSprites must have an entry for every terminal number passed in.
    this.numeroImg.sprite = this.numeroSprites[terminalNumero];
    
    this.travelButton.Resume(false);
    this.statusButton.Resume(false);
    this.linkButton.gameObject.SetActive(true);
    this.linkButton.Resume(false);
    this.gameObject.SetActive(this.selected);

    this.numeroRoot.SetActive(true);
  }

  public void Display(bool newSelected)
  {
    this.selected = newSelected;
    this.gameObject.SetActive(this.selected);
    if (this.selected)
    {
      this.travelButton.Resume(false);
      // newSelected is true here, so opening the bar always marks the status tab.
      this.statusButton.Resume(newSelected);
      this.linkButton.Resume(false);
    } else
    {
      // Hiding the bar force-exits each button so that no hover state lingers.
      this.travelButton.ForceExit();
      this.statusButton.ForceExit();
      this.linkButton.ForceExit();
    }

    this.numeroRoot.SetActive(true);
    this.RefreshPrevNext();
  }

  public void Loop()
  {
    if (this.selected)
    {
      this.travelButton.Loop();
      this.statusButton.Loop();
      this.linkButton.Loop();
      this.RefreshPrevNext();
    }
  }

  private void RefreshPrevNext()
  {
    InputsController.ControllerType controllerType = GameController.GetInstance().GetInputsController().GetControllerType();
    // The enum value indexes both sprite arrays, so each array needs an entry per controller type.
    // The hint icons only show for non-mouse input.
    bool pad = controllerType != InputsController.ControllerType.MOUSE;
    this.prevMenu.enabled = pad;
    this.prevMenu.sprite = this.prevMenuSprites[(int) controllerType];
    this.nextMenu.enabled = pad;
    this.nextMenu.sprite = this.nextMenuSprites[(int) controllerType];
    // On a pad, a mask shows on the matching side when the travel or link tab is already selected.
    this.ongletPadPrevMask.gameObject.SetActive(pad && this.travelButton.IsSelected());
    this.ongletPadNextMask.gameObject.SetActive(pad && this.linkButton.IsSelected());
  }

  public void SelectOnglet(TerminalUI.TerminalOngletType newType)
  {
    // Ignored while the bar is hidden.
    if (this.selected)
    {
      this.travelButton.Resume(newType == TerminalUI.TerminalOngletType.TRAVEL);
      this.statusButton.Resume(newType == TerminalUI.TerminalOngletType.STATUS);
      this.linkButton.Resume(newType == TerminalUI.TerminalOngletType.LINK);
    }
  }
}
