/*
 * The travel tab, which holds one button per terminal, indexed by terminal number, plus specialist
 * door markers. Resume marks the current terminal's button and places the pad browser on it.
 * GetBrowser builds a grid of the buttons on first use.
 */
using UnityEngine;
using UnityEngine.UI;

public class TerminalTravelUI : MonoBehaviour
{
  public TerminalTravelButtonUI[] travelButtons;
  public TerminalTravelSpecialistDoorUI[] travelSpecialistDoors;

  private bool selected;
  private UIBrowser browser;
  private int terminalNumero;

  public void Init()
  {
    this.selected = false;

    foreach (var travelButton in this.travelButtons)
    {
      travelButton.Init();
    }

    this.gameObject.SetActive(false);
    this.browser = null;
  }

  public void Resume(int newTerminalNumero)
  {
    this.terminalNumero = newTerminalNumero;
    for (int i = 0; i < this.travelButtons.Length; i++)
    {
      // Button i is the current terminal when i equals the terminal number, so the array order
      // must follow terminal numbers.
      this.travelButtons[i].Resume(this.terminalNumero == i);
    }
    this.Display(false);
    this.ResetBrowserPosition();
  }

  public void Display(bool newSelected)
  {
    this.selected = newSelected;
    this.gameObject.SetActive(this.selected);
    foreach (TerminalTravelButtonUI travelButton in this.travelButtons)
    {
      travelButton.Display();
    }
    foreach (TerminalTravelSpecialistDoorUI specialistDoor in travelSpecialistDoors)
    {
      specialistDoor.Display();
    }
  }

  public bool IsSelected()
  {
    return this.selected;
  }

  public void Loop()
  {
    if (this.selected)
    {
      foreach (TerminalTravelButtonUI travelButton in this.travelButtons)
      {
        travelButton.Loop();
      }
    }
  }

  public AbstractUIBrowser GetBrowser()
  {
    if (this.browser == null)
    {
      // The grid has six rows of two columns, with button 9 in the top row and buttons 0 and 1 in
      // the bottom row. Rows with a single button repeat it in both columns, so either column
      // lands on it. At least ten buttons are needed.
      this.browser = new UIBrowser(this.GetInstanceID(),
        new OverableUI[][] {
          new OverableUI[] {travelButtons[9], travelButtons[9]},
          new OverableUI[] {travelButtons[8], travelButtons[8]},
          new OverableUI[] {travelButtons[6], travelButtons[7]},
          new OverableUI[] {travelButtons[4], travelButtons[5]},
          new OverableUI[] {travelButtons[2], travelButtons[3]},
          new OverableUI[] {travelButtons[0], travelButtons[1]}},
          0, 0);

      // Resume also calls this, but it does nothing until the browser exists, so the position is
      // set here on first build.
      this.ResetBrowserPosition();
    }
    return this.browser;
  }

  private void ResetBrowserPosition()
  {
    if (this.browser != null)
    {
      // Terminal n maps to row 5 - n / 2 and column n % 2 for 0 to 7; for example, 6 maps to row
      // 2, column 0. Terminals 8 and 9 sit alone in rows 1 and 0. Other numbers leave the position
      // unchanged.
      switch (this.terminalNumero)
      {
        case 0:
          this.browser.ResetPosition(5, 0);
          break;
        case 1:
          this.browser.ResetPosition(5, 1);
          break;
        case 2:
          this.browser.ResetPosition(4, 0);
          break;
        case 3:
          this.browser.ResetPosition(4, 1);
          break;
        case 4:
          this.browser.ResetPosition(3, 0);
          break;
        case 5:
          this.browser.ResetPosition(3, 1);
          break;
        case 6:
          this.browser.ResetPosition(2, 0);
          break;
        case 7:
          this.browser.ResetPosition(2, 1);
          break;
        case 8:
          this.browser.ResetPosition(1, 0);
          break;
        case 9:
          this.browser.ResetPosition(0, 0);
          break;
      }
    }
  }
}
