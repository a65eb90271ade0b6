/*
 * Animates one speaker of a terminal dialogue, on the side given by isRight, through Animator
 * triggers taken from speech data. When this side is speaking, Show fires the trigger at once;
 * when the other side is speaking, the trigger waits for TryTrigger. EndAction releases the
 * speaker's wait and asks the link UI to fire the other speaker's deferred trigger. IsOnAnimation
 * stays true from a speaking Show until EndAction or TryForceEndAction.
 */
using System.Collections.Generic;
using UnityEngine;

public class TerminalPnj : MonoBehaviour
{
  public Animator animator;
  public bool isRight;
  public GameObject pnjObject;
  public string[] soundEvents;

  private bool waitTrigger;
  private bool waitEndAction;
  private string nextTrigger;
  private List<string> triggers;
  bool needForceEndAction;

  public void Init()
  {
    this.gameObject.SetActive(true);

    this.triggers = new List<string>();
    // Trigger parameter names are cached so that SetTrigger can reset every trigger before firing
    // a new one.
    foreach (var animatorControllerParameter in this.animator.parameters)
    {
      if (animatorControllerParameter.type == AnimatorControllerParameterType.Trigger)
      {
        this.triggers.Add(animatorControllerParameter.name);
      }
    }

    // An AkGameObj is added only when sound events are configured, so that PlaySound has an
    // emitter.
    if (soundEvents.Length != 0 && this.GetComponent<AkGameObj>() == null)
    {
      this.gameObject.AddComponent<AkGameObj>().isEnvironmentAware = false;
    }

    this.gameObject.SetActive(false);
  }

  /* rightSpeaking : true - right / false - left */
  public void Show(string triggerA, string triggerB, bool rightSpeaking, bool showObject, bool onResume)
  {
    gameObject.SetActive(true);
    if (onResume && pnjObject != null)
    {
      this.pnjObject.SetActive(showObject);
    }
    needForceEndAction = false;
    if (isRight)
    {
      // A trigger is only refired when its trimmed name differs from the last one, so repeating
      // the same name counts as no change.
      bool needTriggerChange = !triggerB.Trim().Equals(this.nextTrigger.Trim());
      this.nextTrigger = triggerB.Trim();
      if (rightSpeaking)
      {
        this.waitTrigger = false;
        this.waitEndAction = true;
        if (needTriggerChange)
        {
          SetTrigger(this.nextTrigger);
        }
        else
        {
          // For the same animation again, no trigger fires. The empty name instead flags that
          // TryForceEndAction may end the wait.
          SetTrigger("");
        }
      } else
      {
        // The listening side waits for TryTrigger, and only does so if its trigger changed.
        this.waitTrigger = needTriggerChange;
        this.waitEndAction = false;
      }
    }
    else
    {
      bool needTriggerChange = !triggerA.Trim().Equals(this.nextTrigger.Trim());
      this.nextTrigger = triggerA.Trim();
      if (!rightSpeaking)
      {
        this.waitTrigger = false;
        this.waitEndAction = true;
        if (needTriggerChange)
        {
          SetTrigger(this.nextTrigger);
        }
        else
        {
          SetTrigger("");
        }
      }
      else
      {
        this.waitTrigger = needTriggerChange;
        this.waitEndAction = false;
      }
    }
  }

  public void Hide()
  {
    this.gameObject.SetActive(false);
    this.waitTrigger = false;
    this.waitEndAction = false;
    this.nextTrigger = "";
  }

  private void SetTrigger(string triggerName)
  {
    if (triggerName.Equals(""))
    {
      needForceEndAction = true;
      return;
    }
    foreach (var trigger in this.triggers)
    {
      if (!triggerName.Trim().Equals(""))
      {
        // Clearing queued triggers stops an older pending trigger from firing after the new one.
        this.animator.ResetTrigger(trigger);
      }
    }
    this.animator.SetTrigger(triggerName);
  }

  public void TryForceEndAction()
  {
    if (needForceEndAction)
    {
      EndAction();
    }
  }

  public void EndAction()
  {
    if (this.waitEndAction)
    {
      this.waitEndAction = false;
      needForceEndAction = false;
      // Hands control back so the other speaker's deferred trigger can fire.
      GameController.GetInstance().GetUIController().GetTerminalUI().terminalLinkUI.TryTrigger();
    }
  }

  public void TryTrigger()
  {
    if (this.waitTrigger)
    {
      this.waitTrigger = false;
      this.SetTrigger(this.nextTrigger);
    }
  }

  public bool IsOnAnimation()
  {
    return this.waitEndAction;
  }

  public void ShowObject()
  {
    if (pnjObject != null)
    {
      pnjObject.SetActive(true);
    }
  }

  public void PlaySound(int soundId)
  {
    // Out-of-range ids and blank event names play nothing.
    if (soundId >= 0 && soundId < soundEvents.Length)
    {
      string soundEvent = this.soundEvents[soundId].Trim();
      if (!soundEvent.Equals(""))
      {
        SoundUtils.PostEvent(soundEvent, this.gameObject);
      }
    }
  }
}
