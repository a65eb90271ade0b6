using UnityEngine;

/**
 * Effet de zoom et dézoom sur le masque 
 */
public class ZoomUI : MonoBehaviour, AbstractCutoff
{

    public float circleRadiusMax;
    public float circleRadius;
    public bool circleInvert;   // Si le centre du cercle est visible (dézoom) ou non (zoom)
    public bool zoom;   // Indique si c'est un zoom ou un dézoom
    public ZoomEffect zoomEffect;
    private Animator animator;

    /**
     * Initialisation du zoom
     */
    public void Init()
    {
        gameObject.SetActive(false);
        animator = GetComponent<Animator>();
        animator.enabled = true;
        zoomEffect.SetActive(false);
        // The circle starts fully open, at circleRadiusMax.
        circleRadius = circleRadiusMax;
        circleInvert = false;
        gameObject.SetActive(false);
    }

    /**
     * Dézoom complètement pour remettre la scène à zero
     */
    public void ResetZoom()
    {
        zoomEffect.ResetZoom();
        circleRadius = circleRadiusMax;
        circleInvert = false;
        gameObject.SetActive(false);
    }

    /**
     * Démmare le zoom pour le début du cut
     */
    public void Play()
    {
        circleRadius = circleRadiusMax;
        circleInvert = false;
        gameObject.SetActive(true);
        zoomEffect.SetActive(true);
        GameController.GetInstance().PlayGlobalSound("Play_transition_zoom");
    }

    /**
     * Initiliase le zoom après LateUpdate pour que la camera soit à sa bonne position
     */
    public void InitZoom(Vector3 zoomWorldPosition)
    {
        zoomEffect.InitZoom(zoomWorldPosition);
    }

    /**
     * Démmare l'animation du zoom
     */
    public void StartZoom()
    {
        zoomEffect.StartZoom();
    }

    /**
     * Démmare l'animation du dézoom
     */
    public void StartUnZoom()
    {
        zoomEffect.StartUnZoom();
    }

    /**
     * Desactive le zoom à la fin du cutoff, si c'est un dezoom
     */
    public void Stop()
    {
        // The effect stays active when it is also used for the halo; only this object is hidden.
        if (!zoomEffect.IsUseForHalo())
        {
            zoomEffect.SetActive(false);
        }
        gameObject.SetActive(false);
    }

    /**
     * Boucle du zoom
     */
    public void Loop()
    {
        if (IsActive())
        {
            // Inverted circles receive the complement of the radius: with max 1 and radius 0.25,
            // UpdateCircle gets 0.75 and 1.0.
            if (circleInvert)
            {
                zoomEffect.UpdateCircle(circleRadiusMax - circleRadius, 1.0f);
            }
            else
            {
                zoomEffect.UpdateCircle(circleRadius, 0.0f);
            }
        }
    }

    /**
     * Retourne true si le zoom est actif
     */
    public bool IsActive()
    {
        return gameObject.activeSelf;
    }

    /**
     * Déclenché lors de la capture du screenShot
     */
    public void OnScreenBlack()
    {
        GameController gameController = GameController.GetInstance();
        HumanoidMove player = gameController.GetPlayerController().GetHumanoid();
        UIController uIController = gameController.GetUIController();
        // Zoom and unzoom call different spot hooks. Only unzoom closes the terminal and the
        // visiocode.
        if (zoom)
        {
            player.GetCurrentSpot().OnZoomCut(player);
        }
        else
        {
            player.GetCurrentSpot().OnUnZoomCut(player);
            uIController.GetTerminalUI().Close(); // Ferme le terminal
            uIController.GetVisiocodeUI().Close(); // Ferme le visiocode
        }
        gameController.PlayGlobalSound("Play_transition_dezoom");
        animator.SetTrigger("End");
        // Shows the close button after a zoom, and plays its "Out" animation after an unzoom.
        uIController.closeZoomUI.SetOnZoom(zoom);
        // The spot hooks and the UI updates run before cutoffUI starts loading the target place.
        uIController.cutoffUI.OnScreenBlack();
        zoomEffect.OnScreenBlack();
    }

    /**
     * Déclenché lors de l'arrêt de l'animation de passage entre les deux lieux
     */
    public void OnAnimationEnd()
    {
        GameController gameController = GameController.GetInstance();
        HumanoidMove player = gameController.GetPlayerController().GetHumanoid();
        if (!zoom)
        {
            // Runs before cutoffUI.OnAnimationEnd clears the pending definition.
            player.GetCurrentSpot().OnUnZoomEnd(player);
        }
        gameController.GetUIController().cutoffUI.OnAnimationEnd();
    }

    /**
     * Lance la fin de l'effet de zoom
     */
    public void LaunchTransition()
    {
        zoomEffect.SwitchZoom();
    }

    /**
     * Retourne l'object avec le mask du zoom
     */
    public ZoomEffect GetZoomEffect()
    {
        return zoomEffect;
    }

}
