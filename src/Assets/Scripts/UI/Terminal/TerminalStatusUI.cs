/*
 * The status tab of the terminal. Display shows or hides the tab, refreshes its link markers when
 * shown, and always resets the prism, which stops any running link animation. LaunchLinkAnimation
 * plays the terminal's link trigger with the popup requested, and IsOnAnimation reports the
 * prism's state.
 */
using UnityEngine;

public class TerminalStatusUI : MonoBehaviour
{
  public TerminalStatusPrismeUI prisme;
  public TerminalStatusLinkUI[] links;

  private bool selected;

  public void Init()
  {
    this.selected = false;

    this.gameObject.SetActive(false);
    foreach (TerminalStatusLinkUI statusLink in this.links)
    {
      statusLink.Init();
    }
    this.prisme.Init();
  }

  public void Resume()
  {
    this.Display(false);
  }

  public void Display(bool newSelected)
  {
    this.selected = newSelected;
    
    this.gameObject.SetActive(this.selected);
    if (this.selected)
    {
      foreach (TerminalStatusLinkUI statusLink in this.links)
      {
        statusLink.Display();
      }
    }

    this.prisme.Resume();
  }

  public void LaunchLinkAnimation(TerminalDefinition terminalDef)
  {
    this.prisme.LaunchLinkAnimation(terminalDef.linkTriggerName, true);
  }

  public bool IsSelected()
  {
    return this.selected;
  }

  public void Loop()
  {
  }

  public bool IsOnAnimation()
  {
    return this.prisme.IsOnAnimation();
  }
}
