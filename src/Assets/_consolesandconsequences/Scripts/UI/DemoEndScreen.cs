/*
 * Shows an end-of-demo screen with localized texts and the collected rune count, then waits for a
 * start input before playing a hide animation and closing. Show sets onAnimation so that Loop
 * ignores input until EndAnimation is called. Loop must be called repeatedly by its owner.
 * EndAnimation either re-enables input or, once the hide trigger has fired, deactivates the screen
 * and destroys the current EventSystem's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DemoEndScreen : MonoBehaviour
{
    public I18nText[] i18nTexts;
    public Text nbRunesText;
    public Animator animator;
    public Cursors cursors;

    private InputsController inputController;

    private bool waitHide;
    private bool onAnimation;

    public void Show(Camera cam)
    {
        AbstractPlateform plateformController = AbstractPlateform.GetCurrentPlateform();
        AbstractOptions options = plateformController.GetOptions();
        foreach(I18nText i18nText in i18nTexts)
        {
            i18nText.Init(options.i18n, plateformController.GetI18nPlateformType());
        }

        // Shows the count over a fixed total, e.g. 5 gives "5/13".
        nbRunesText.text = plateformController.GetDemoNbRunes() + "/13";
        inputController = plateformController.CreateInputController(cursors, cam);
        inputController.DisplayCursor();

        waitHide = false;
        onAnimation = true;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        // Destroys the whole GameObject holding the current EventSystem, not only that component.
        Destroy(EventSystem.current.gameObject);
        waitHide = false;
        onAnimation = false;
    }

    public bool IsDisplayed()
    {
        return gameObject.activeSelf;
    }

    public void Loop()
    {
        if (!onAnimation)
        {
            InputsController IC = inputController.GetStartInputsController();
            if (IC != null)
            {
                AbstractPlateform.GetCurrentPlateform().SetEndGameInfos(-1, IC.GetControllerType());

                // Both flags make the next EndAnimation call hide the screen, and further input is
                // ignored until then.
                waitHide = true;
                onAnimation = true;
                animator.SetTrigger("Hide");
            }
        }
    }
    
    public void EndAnimation()
    {
        if (waitHide)
        {
            Hide();
        }
        else
        {
            onAnimation = false;
        }
    }
}
