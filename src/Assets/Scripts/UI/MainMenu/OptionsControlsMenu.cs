/*
 * Options page for the radar mode and, where the platform allows it, the choice between mouse and
 * pad, along with pictures of the active controller's bindings. Whether the controller selector
 * exists is fixed at Init by the platform. That flag gates its display, looping, exit handling,
 * click handling and browser row. Each frame the controller selector is forced to match the input
 * type actually in use, and only the binding picture whose index equals the controller image id
 * stays visible. Labels for both selectors come from translation entries and are rebuilt on every
 * language change.
 */
using UnityEngine;

public class OptionsControlsMenu : AbstractMainMenu
{
    public MainMenuSelector radarSelector;
    public MainMenuSelector controllerSelector;
    public MainMenuButton backButton;
    public ControllerTypeMenu[] controlTypes;
    public I18nText[] i18nTexts;
    public I18nEntry radarPressI18n;
    public I18nEntry radarToggleI18n;
    public I18nEntry radarOffI18n;
    public I18nEntry mouseI18n;
    public I18nEntry padI18n;

    private AbstractUIBrowser browser;
    private bool canChangeController;

    public override void Init()
    {
        AbstractPlateform plateform = GameController.GetInstance().GetPlateformController();
        AbstractOptions options = plateform.GetOptions();

        this.canChangeController = plateform.CanSwitchControllerType();

        Hide();

        // Labels are loaded before the selectors receive their stored values; init is true here
        // and false when called from Translate.
        SetOptionsValues(options, true);

        radarSelector.Init(options.GetRadar());
        this.controllerSelector.gameObject.SetActive(this.canChangeController);
        if (this.canChangeController)
        {
            // Starts on entry 0; the first Show or Loop corrects it to the real controller type.
            this.controllerSelector.Init(0);
        }

        foreach (I18nText t in this.i18nTexts)
        {
            t.Init(options.i18n, plateform.GetI18nPlateformType());
        }

        foreach (ControllerTypeMenu c in this.controlTypes)
        {
            c.Init(options.i18n, plateform.GetI18nPlateformType());
        }

        this.browser = null;
    }

    private void SetOptionsValues(AbstractOptions options, bool init)
    {
        I18nType i18n = options.i18n;
        // The order fixes what each index means: 0 press, 1 toggle, 2 off, which is the index
        // saved through SetRadar.
        this.radarSelector.SetValues(new string[] { this.radarPressI18n.GetTranslation(i18n), this.radarToggleI18n.GetTranslation(i18n), this.radarOffI18n.GetTranslation(i18n) }, i18n, init);

        if (this.canChangeController)
        {
            // Index 0 is mouse and 1 is pad, matching UpdateControllerOption and OnClic.
            this.controllerSelector.SetValues(new string[] { this.mouseI18n.GetTranslation(i18n), this.padI18n.GetTranslation(i18n) }, i18n, init);
        }
    }

    public override void Loop()
    {
        if (this.gameObject.activeSelf)
        {
            int id = GameController.GetInstance().GetInputsController().GetControllerImageId();

            radarSelector.Loop();
            if (this.canChangeController)
            {
                this.controllerSelector.Loop();
                UpdateControllerOption();
            }

            backButton.Loop();

            // Exactly one picture is shown when id falls within the array; an id outside
            // 0..Length-1 hides them all.
            for (int i = 0; i < this.controlTypes.Length; i++)
            {
                this.controlTypes[i].gameObject.SetActive(i == id);
            }
        }
    }

    public override void Show(AbstractMainMenu previousMenu)
    {
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
            radarSelector.InitRoll();
            if (this.canChangeController)
            {
                this.controllerSelector.InitRoll();
                UpdateControllerOption();
            }

            backButton.InitRoll();
            backButton.Loop();
        }
    }

    private void UpdateControllerOption()
    {
        // Writes only when the shown entry disagrees with the live controller type. For example,
        // if the live type changes from mouse to another type while the page is open, the selector
        // moves from 0 to 1.
        if (GameController.GetInstance().GetInputsController().GetControllerType() == InputsController.ControllerType.MOUSE)
        {
            if (this.controllerSelector.GetCurrentValue() != 0)
            {
                this.controllerSelector.SetCurrentValue(0);
            }
        }
        else
        {
            if (this.controllerSelector.GetCurrentValue() != 1)
            {
                this.controllerSelector.SetCurrentValue(1);
            }
        }
    }

    public override void ForceExit()
    {
        radarSelector.ForceExit();
        if (canChangeController)
        {
            this.controllerSelector.ForceExit();
        }
        backButton.ForceExit();
    }

    public override void OnClic(int buttonId)
    {
        GameController c = GameController.GetInstance();
        AbstractOptions options = c.GetPlateformController().GetOptions();

        // Ids: 0 radar selector, 1 controller selector, 2 back.
        switch (buttonId)
        {
            case 0:
                options.SetRadar(radarSelector.GetCurrentValue());
                options.SetNeedSave();
                break;
            case 1:
                if (this.canChangeController)
                {
                    // Switches only when the selection disagrees with the live type, so choosing
                    // the entry already in use does nothing; any type other than mouse counts as
                    // pad.
                    bool mouseReal = c.GetInputsController().GetControllerType() == InputsController.ControllerType.MOUSE;
                    bool mouseOption = this.controllerSelector.GetCurrentValue() == 0;

                    if (mouseReal != mouseOption)
                    {
                        c.SwitchControllerType();
                    }
                }
                break;
            case 2:
                this.GoToPreviousMenu();
                break;
        }
    }

    public override bool IsOpen()
    {
        return this.gameObject.activeSelf;
    }

    public override AbstractUIBrowser GetBrowser()
    {
        if (this.browser == null)
        {
            // Without a controller choice the grid has only the radar row; the back button is
            // never a row.
            if (this.canChangeController)
            {
                this.browser = new UIBrowser(GetBrowserId(), new OverableUI[][]
                {
                    new OverableUI[] { this.radarSelector.over },
                    new OverableUI[] { this.controllerSelector.over },
                }, 0, 0);
            }
            else
            {
                this.browser = new UIBrowser(GetBrowserId(), new OverableUI[][]
                {
                    new OverableUI[] { this.radarSelector.over },
                }, 0, 0);
            }
        }

        return this.browser;
    }

    public override void Translate(I18nType i18n, I18nPlateformType i18nPlateformType)
    {
        foreach (I18nText t in this.i18nTexts)
        {
            t.Translate(i18n, i18nPlateformType);
        }

        foreach (ControllerTypeMenu c in this.controlTypes)
        {
            c.Translate(i18n, i18nPlateformType);
        }

        // Rebuilds the selector labels in the new language, with init false marking it as a
        // refresh.
        SetOptionsValues(GameController.GetInstance().GetPlateformController().GetOptions(), false);
    }

    public override void GoToPreviousMenu()
    {
        GameController c = GameController.GetInstance();
        UIController ui = c.GetUIController();

        c.PlayGlobalSound("Play_menu_return", false);

        ui.mainMenu.Swap(ui.mainMenu.optionMenu, false);
    }

    public void ResetBrowser()
    {
        this.browser = null;
    }
}
