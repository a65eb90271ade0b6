/*
 * Plays the prism link animation on the status tab. LaunchLinkAnimation enables the animator,
 * fires the named trigger and plays a sound. EndAnimation disables the animator again and opens
 * the link popup once if requested. The animator stays disabled while idle.
 */
using UnityEngine;

public class TerminalStatusPrismeUI : MonoBehaviour
{
  public Animator prismeAnimator;
  private bool onAnimation;
  private bool launchPopup;

  public void Init()
  {
    this.Resume();
  }

  public void Resume()
  {
    this.prismeAnimator.enabled = false;
    this.onAnimation = false;
    this.launchPopup = false;
  }

  public void LaunchLinkAnimation(string linkTriggerName, bool newLaunchPopup)
  {
    this.onAnimation = true;
    this.prismeAnimator.enabled = true;
    this.prismeAnimator.SetTrigger(linkTriggerName);
    this.launchPopup = newLaunchPopup;

    GameController.GetInstance().PlayGlobalSound("Play_screen_link", false);
  }

  public void EndAnimation()
  {
    this.prismeAnimator.enabled = false;
    this.onAnimation = false;

    if (this.launchPopup)
    {
      GameController.GetInstance().GetUIController().languageValidationUI.ShowLink();
      this.launchPopup = false;
    }
  }

  public bool IsOnAnimation()
  {
    return this.onAnimation;
  }
}
