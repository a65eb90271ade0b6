using UnityEngine;

/**
 * Effet de transition entre deux lieux
 */
public class CutoffUI : MonoBehaviour {

    public BlinkUI blinkUI;
    public ZoomUI zoomUI;
    public ZoomUI unzoomUI;
    public GameObject blackBackground;   // Permet d'ajouter un background noir lors du blink
    /// <summary>
    /// A negative value means no Play is pending.
    /// </summary>
    private float launchAnimationDelayLeft;
    private CutoffDefinition cutoffDefinition;
    private bool goToLinkedPortal;
    private AbstractCutoff currentCutoffUI;
    private int waitLaunchTransition;

    /**
     * Initialisation du cutoff
     */
    public void Init()
    {
        gameObject.SetActive(true);
        blinkUI.Init();
        zoomUI.Init();
        unzoomUI.Init();
        launchAnimationDelayLeft = -1.0f;
        cutoffDefinition = null;
        goToLinkedPortal = false;
        currentCutoffUI = blinkUI;
        waitLaunchTransition = 0;
        blackBackground.gameObject.SetActive(false);
    }

    /**
     * lance l'animation de Blink puis on charge le nouvel endroit
     */
    public void LaunchBink(CutoffDefinition newCutoffDefinition, BlinkType blinkType)
    {
        blinkUI.SetBlinkType(blinkType);
        LaunchTransition(newCutoffDefinition, CutoffType.BLINK);
    }

    public void LaunchTransition(CutoffDefinition newCutoffDefinition, CutoffType cutoffType)
    {
        cutoffDefinition = newCutoffDefinition;
        // Play only starts once this delay has run down in Loop.
        launchAnimationDelayLeft = cutoffDefinition.GetTransitionDelay();
        switch (cutoffType)
        {
            case CutoffType.ZOOM:
                currentCutoffUI = zoomUI;
                break;
            case CutoffType.UNZOOM:
                currentCutoffUI = unzoomUI;
                break;
            default:
                currentCutoffUI = blinkUI;
                break;
        }
        // Runs once at once: with a delay of 0, the countdown goes below zero in this call and
        // Play starts in the same frame.
        Loop();
    }

    /**
     * Boucle au niveau du cutoff
     */
    public void Loop()
    {
        PlaceController placeController = GameController.GetInstance().GetPlaceController();
        // Counts down only while the value is at least 0. Once negative it stays so, which makes
        // Play run once per transition.
        if (launchAnimationDelayLeft >= 0.0f)
        {
            launchAnimationDelayLeft -= Time.deltaTime;
            if (launchAnimationDelayLeft < 0.0f)
            {
                currentCutoffUI.Play();
            }
        }
        if (goToLinkedPortal)
        {
            // Requested again on every Loop until loading is no longer in progress and the target
            // place exists.
            placeController.LoadPlace(cutoffDefinition.GetTargetPlaceId(), true, true); // Charge la zone en async
            if (!placeController.TryLoadInProgress())
            {
				Place place = placeController.GetPlace(cutoffDefinition.GetTargetPlaceId());
				// A place that is not yet available keeps goToLinkedPortal set, so the next Loop
				// retries.
				if(place != null)
				{
					place.TryInit(true);
					goToLinkedPortal = false;
					if (cutoffDefinition.SwitchCamera())
					{
						// A camera switch waits two Loop calls before the end of the transition is
						// launched.
						waitLaunchTransition = 2;
					}
					else
					{
						waitLaunchTransition = 0;
					}
				}
            }
        }
        else if (waitLaunchTransition > 0)
        {
            waitLaunchTransition--;
            if (waitLaunchTransition <= 0)
            {
                currentCutoffUI.LaunchTransition();
                blackBackground.gameObject.SetActive(false);
                waitLaunchTransition = 0;
            }
        }
        currentCutoffUI.Loop();
    }

    /**
	 * Déclenché lors de la capture du screenShot
	 */
    public void OnScreenBlack()
    {
        // Ignored when no transition is pending.
        if (cutoffDefinition != null)
        {
            blackBackground.gameObject.SetActive(true);
            goToLinkedPortal = true;
            waitLaunchTransition = 0;
            GameController.GetInstance().GetPlaceController().TryLoadInProgress(); // Au cas où le chargement de la scène n'ait pas commencé
        }
    }

    /**
	 * Déclenché lors de l'arrêt de l'animation de passage entre les deux lieux
	 */
    public void OnAnimationEnd()
    {
        // Requires a pending definition. Everything is reset here so a new transition can start.
        cutoffDefinition.OnCutoffEnd();
        cutoffDefinition = null;
        launchAnimationDelayLeft = -1.0f;
        goToLinkedPortal = false;
        waitLaunchTransition = 0;
        currentCutoffUI.Stop();
    }

    /**
     * Indique si le cutoff est en cours
     */
    public bool IsOnTransition()
    {
        // True during the launch delay, or while the current cutoff object is active.
        return (launchAnimationDelayLeft > 0.0f) || currentCutoffUI.IsActive();
    }

}
