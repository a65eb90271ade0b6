/*
 * Controls the animated hand of the tap-tap game. Launch enables the animator and fires a "Hit"
 * plus position trigger, and Resume, Show and Hide all disable it and restore the rest pose. Those
 * three differ only in whether the object ends active. onAction is set by Launch and cleared by
 * StopAnimation or any reset.
 */
using UnityEngine;

public class TapTapHandPuzzle : MonoBehaviour
{
    private Animator animator;
    private Vector3 initialLocalPosition;
    /// <summary>
    /// Public, but Init overwrites it with the current local rotation.
    /// </summary>
    public Quaternion initialLocalRotation;
    private bool onAction;

    public void Init()
    {
        this.animator = GetComponent<Animator>();
        this.animator.enabled = false;
        this.initialLocalPosition = this.transform.localPosition;
        this.initialLocalRotation = this.transform.localRotation;
        this.onAction = false;
    }

    public void Resume()
    {
        this.gameObject.SetActive(false);
        this.animator.enabled = false;
        this.onAction = false;
        this.transform.localPosition = this.initialLocalPosition;
        this.transform.localRotation = this.initialLocalRotation;
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
        this.animator.enabled = false;
        this.onAction = false;
        this.transform.localPosition = this.initialLocalPosition;
        this.transform.localRotation = this.initialLocalRotation;
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
        this.animator.enabled = false;
        this.onAction = false;
        this.transform.localPosition = this.initialLocalPosition;
        this.transform.localRotation = this.initialLocalRotation;
    }

    public void Launch(int positionId)
    {
        if (!this.animator.enabled)
        {
            this.animator.enabled = true;
        }
        // For example, Launch(2) fires "Hit2"; TapTapButtonPuzzle passes its elementId here.
        this.animator.SetTrigger("Hit" + positionId);
        this.onAction = true;
    }

    public bool IsOnAction()
    {
        return this.onAction;
    }

    public void StopAnimation()
    {
        this.onAction = false;
    }
}
