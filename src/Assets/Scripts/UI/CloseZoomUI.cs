using UnityEngine;
using UnityEngine.UI;

/**
 * Bouton pour sortir du zoom
 */
public class CloseZoomUI : RollButtonUI
{
    /// <summary>
    /// The close button is shown only while a zoom is active, and is driven by SetOnZoom.
    /// </summary>
    public Image closeImg;
    private Animator animator;
    private bool onZoom;

    /**
     * Initialisation
     */
    public void Init()
    {
        // Active during setup only, then hidden until SetOnZoom(true).
        gameObject.SetActive(true);
        // The close image is shown only when a mouse is the controller at init time.
        closeImg.enabled = (GameController.GetInstance().GetInputsController().GetControllerType() == InputsController.ControllerType.MOUSE);
        animator = GetComponent<Animator>();
        animator.enabled = true;
        onZoom = false;
        InitRoll();
        gameObject.SetActive(false);
    }

    /**
     * Appelé en boucle
     */
    public void Loop()
    {
        // Roll and hover updates are frozen while the journal is open or no zoom is active.
        if(GameController.GetInstance().GetJournal().IsClosed() && onZoom)
        {
            HideIfKeyboard(closeImg);
            LoopRoll();
        }
    }

    /**
     * Remet à zero, appellé lorsqu'on revient dans le jeu
     */
    public void Resume()
    {
        // Clears the hover state left from before the game was left.
        over.gameObject.SetActive(false);
        isOver = false;
    }

    /**
     * Vérifie s'il y a un clic sur le bouton
     */
    public override void CheckClick()
    {
        if (onZoom)
        {
            GameController gameController = GameController.GetInstance();
            InputsController inputsController = gameController.GetInputsController();
            // Clicks are ignored while the journal is open or the cursor is off. Leaving the
            // current spot is what ends the zoom.
            if (gameController.GetJournal().IsClosed() && !inputsController.IsCursorOff() && inputsController.OnUiClic())
            {
                HumanoidMove player = gameController.GetPlayerController().GetHumanoid();
                player.GetCurrentSpot().Quit(player);
            }
        }
    }

    /**
     * Change le statut pour la zoom et le dézoom
     */
    public void SetOnZoom(bool newOnZoom)
    {
        onZoom = newOnZoom;
        if (onZoom)
        {
            InitRoll();
            gameObject.SetActive(true);
        }
        else
        {
            // Unzoom does not deactivate the object; it only plays "Out". Use Hide to deactivate
            // it at once.
            animator.SetTrigger("Out");
        }
    }

    /**
     * Retourne vrai si on est sur un zoom
     */
    public bool IsOnZoom()
    {
        return onZoom;
    }

    /**
     * Retourn vrai si le bouton est affiché
     */
    public override bool IsDisplayed()
    {
        return onZoom;
    }

    /**
     * Retourne le type de curseur à afficher
     */
    public override InteractiveCursorType GetCursorType()
    {
        return InteractiveCursorType.BUTTON;
    }

    /**
     * Retourne l'objet à afficher au survol du bouton
     */
    public override AbstractRuneTip GetRuneTip()
    {
        return null;
    }

    /**
     * Retourne vrai si le survol est possible
     */
    public override bool CanOver()
    {
        return !GameController.GetInstance().GetInputsController().IsDragging();
    }

    /**
     * Retourne vrai si on peut forcer le retour du curseur
     */
    public override bool ForceCusorOn()
    {
        return false;
    }

    /**
     * Retourne l'évenement du son
     */
    public override string GetOverSoundEvent()
    {
        return "Play_generic_hover";
    }

    /**
     * Cache l'ui et reset les animations
     */
    public void Hide()
    {
        gameObject.SetActive(false);
        // Deactivates first, then resets the roll state through ForceExit.
        ForceExit();
    }

	/**
	 * Retourne vrai si on peut afficher le tooltip
	 */
	public override bool DisplayToolTip() { return false; }

}
