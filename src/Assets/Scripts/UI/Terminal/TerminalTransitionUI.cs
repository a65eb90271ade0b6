/*
 * Plays a transition animation. The first Launch activates the object, and later calls re-fire the
 * Launch trigger if the animator is active.
 */
using UnityEngine;

public class TerminalTransitionUI : MonoBehaviour
{
  private Animator animator;

  public void Init()
  {
    this.gameObject.SetActive(true);
    this.animator = this.GetComponent<Animator>();
    this.gameObject.SetActive(false);
  }

  public void Launch()
  {
    if (this.gameObject.activeSelf)
    {
      if (this.animator.isActiveAndEnabled)
      {
        this.animator.SetTrigger("Launch");
      }
    } else
    {
      this.gameObject.SetActive(true);
    }
  }

  public void Hide()
  {
    this.gameObject.SetActive(false);
  }
}
