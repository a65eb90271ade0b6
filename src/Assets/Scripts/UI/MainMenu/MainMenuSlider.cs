/*
 * Drives a 0-to-20 slider in the main menu. Arrow clicks step the value by one, clicking one of
 * its parts jumps straight to that part's value, and the cursor transform is placed by
 * interpolating between two anchors. Init must run first so every child points back at this
 * slider, and InitRoll clears hover state when the menu reopens. Loop runs each frame: it merges
 * hover over the arrows, the over area and the parts into one roll-over animation and repositions
 * the cursor. User changes are reported to the owning menu through OnClic with this selector's
 * button id.
 */
using UnityEngine;

public class MainMenuSlider : AbstractMainMenuSelector
{
    public const int MAX_VALUE = 20;

    public RectTransform sliderPosition;
    public RectTransform sliderPositionMin;
    public RectTransform sliderPositionMax;

    public MainMenuSliderPart[] slideParts;

    private int currentValue;
    private bool onOver;

    /// <summary>
    /// Links the arrows, the over area and every part back to this slider, then applies the
    /// starting value, clamped to 0..MAX_VALUE, without notifying the menu.
    /// </summary>
    public void Init(int defaultValue)
    {
        left.Init(this);
        right.Init(this);
        over.Init(this);

        foreach (MainMenuSliderPart p in slideParts)
        {
            p.Init(this);
        }

        SetCurrentValue(defaultValue, false);
    }

    public void InitRoll()
    {
        left.InitRoll();
        right.InitRoll();
        over.InitRoll();

        foreach (MainMenuSliderPart p in slideParts)
        {
            p.InitRoll();
        }

        this.onOver = false;
    }

    public void ForceExit()
    {
        left.ForceExit();
        right.ForceExit();
        over.ForceExit();

        foreach (MainMenuSliderPart p in slideParts)
        {
            p.ForceExit();
        }
    }

    public void Loop()
    {
        left.LoopRoll();
        right.LoopRoll();
        over.LoopRoll();

        // Hover counts if any arrow, the over area or any single part is under the pointer; the
        // part scan stops at the first hit.
        bool shouldBeOver = left.IsOver() || right.IsOver() || over.IsOver();

        if (!shouldBeOver)
        {
            foreach (MainMenuSliderPart p in slideParts)
            {
                if (p.IsOver())
                {
                    shouldBeOver = true;
                    break;
                }
            }
        }

        if (shouldBeOver)
        {
            // Triggers fire only when the hover state changes, and both are reset first so a stale
            // pending trigger cannot replay the opposite animation.
            if (!this.onOver)
            {
                this.overAnimator.ResetTrigger("RollOver");
                this.overAnimator.ResetTrigger("RollOut");
                this.overAnimator.SetTrigger("RollOver");
                this.onOver = true;
            }
        }
        else
        {
            if (this.onOver)
            {
                this.overAnimator.ResetTrigger("RollOver");
                this.overAnimator.ResetTrigger("RollOut");
                this.overAnimator.SetTrigger("RollOut");
                this.onOver = false;
            }
        }

        // Running this every frame also moves the cursor after arrow clicks, which change
        // currentValue without calling UpdateCursor.
        UpdateCursor();
    }

    public override bool IsOver()
    {
        return this.onOver;
    }

    private void UpdateCursor()
    {
        float fCurrentValue = this.currentValue;

        // Maps the value to 0..1 for Lerp; for example 5 / 20 = 0.25 puts the cursor a quarter of
        // the way from the min anchor to the max anchor. Float division is required, since integer
        // division would give only 0 or 1.
        fCurrentValue /= MAX_VALUE;

        this.sliderPosition.position = Vector3.Lerp(this.sliderPositionMin.position, this.sliderPositionMax.position, fCurrentValue);
    }

    public int GetCurrentValue()
    {
        return this.currentValue;
    }

    public void SetCurrentValue(int newCurrentValue, bool launchEventMenu)
    {
        // Out-of-range input is clamped, so -3 becomes 0 and 25 becomes 20.
        this.currentValue = Mathf.Clamp(newCurrentValue, 0, MAX_VALUE);        
        UpdateCursor();
        left.UpdateImage();
        right.UpdateImage();

        if (launchEventMenu)
        {
            this.menu.OnClic(this.buttonId);
        }
    }

    /// <summary>
    /// Sets the value only when it differs and never notifies the menu, so it can be called every
    /// frame to mirror an option stored elsewhere.
    /// </summary>
    public void TryUpdateValue(int newValue)
    {
        if (this.GetCurrentValue() != newValue)
        {
            this.SetCurrentValue(newValue, false);
        }
    }

    public override void OnLeftClic()
    {
        // At 0 the value stays 0, but the menu is still notified.
        this.currentValue = Mathf.Clamp(this.currentValue - 1, 0, MAX_VALUE);
        left.UpdateImage();
        right.UpdateImage();
        this.menu.OnClic(this.buttonId);
    }

    public override void OnRightClic()
    {
        this.currentValue = Mathf.Clamp(this.currentValue + 1, 0, MAX_VALUE);
        left.UpdateImage();
        right.UpdateImage();
        this.menu.OnClic(this.buttonId);
    }

    public override bool CanLeftClic()
    {
        return this.currentValue > 0;
    }

    public override bool CanRightClic()
    {
        return this.currentValue < MAX_VALUE;
    }
}
