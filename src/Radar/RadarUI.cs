/*
 * Keeps a growing pool of radar markers, with the template as the first item. DisplayInteractives
 * runs one pass: Prepare on every item, then DisplayInteractive for each qualifying interactive
 * and radar flag, then Loop on every item, so markers that were not requested again animate out.
 * New markers are cloned from the template when no item is free, and the pool never shrinks.
 * LateLoop positions the markers and feeds them a shared pulse value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RadarUI : MonoBehaviour
{
    public RadarItemUI radarItemTemplate;
    /// <summary>
    /// Sampled with a phase from 0 to 1 that repeats every newPointLoopTime seconds of game time.
    /// </summary>
    public AnimationCurve newPointCurve;
    public float newPointLoopTime;

    private List<RadarItemUI> radarItems;

    /// <summary>
    /// The template itself is reused as the first marker in the pool.
    /// </summary>
    public void Init()
    {
        radarItemTemplate.Init();
        radarItems = new List<RadarItemUI>();
        radarItems.Add( radarItemTemplate );
        gameObject.SetActive( true );
    }

    public void Hide()
    {
        foreach ( RadarItemUI radarItem in radarItems )
            radarItem.Hide();
    }

    /// <summary>
    /// With nearTest on: if nothing is selected, each near interactive gets a plain marker;
    /// otherwise only the selected one gets a target marker. With nearTest off: every unselected
    /// interactive gets a plain marker, and the selected one gets a target marker only when
    /// displaySelected is true.
    /// </summary>
    public void DisplayInteractives( AbstractPadInteractive selected, AbstractPadInteractive[] interactives, bool nearTest, bool displaySelected )
    {
        GameController gameController = GameController.GetInstance();
        UIController uiController = gameController.GetUIController();
        foreach ( RadarItemUI radarItem in radarItems )
            radarItem.Prepare();

        // During a zoom, a cutoff transition or a cinematic nothing is requested, but the items
        // still run Loop below and therefore hide.
        if ( !uiController.closeZoomUI.IsOnZoom() && !uiController.cutoffUI.IsOnTransition() && !gameController.GetPlayerController().IsOnCinematic() )
        {
            HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();
            Place currentPlace = gameController.GetPlaceController().GetCurrentPlace();
            if ( interactives != null )
            {
                foreach ( AbstractPadInteractive interactive in interactives )
                {
                    if ( interactive.InRadar() )
                    {
                        if ( nearTest )
                        {
                            if ( selected == null )
                            {
                                if ( interactive.IsNear( humanoid.transform.position, humanoid.transform.forward ) )
                                    DisplayInteractive( interactive, false );
                            }
                            else if ( selected.GetInstanceId() == interactive.GetInstanceId() )
                            {
                                DisplayInteractive( interactive, true );
                            }
                        }
                        else
                        {
                            if ( selected == null )
                                DisplayInteractive( interactive, false );
                            else if ( selected.GetInstanceId() != interactive.GetInstanceId() )
                                DisplayInteractive( interactive, false );
                            else if ( displaySelected )
                                DisplayInteractive( interactive, true );
                        }
                    }
                }

                
            }

            // Radar flags are skipped while the player stands on an AIM spot. They only need to be
            // usable, plus near when nearTest is on, and are never shown as the target.
            if ( currentPlace.radarFlags != null && humanoid.GetCurrentSpot().GetSpotType( humanoid ) != SpotType.AIM )
            {
                foreach ( AbstractPadInteractive interactive in currentPlace.radarFlags )
                {
                    if ( interactive.CanBeUsedByPlayer() )
                    {
                        if ( !nearTest || interactive.IsNear( humanoid.transform.position, humanoid.transform.forward ) )
                            DisplayInteractive( interactive, false );
                    }
                }
            }
        }

        foreach ( RadarItemUI radarItem in radarItems )
            radarItem.Loop();
    }

    /// <summary>
    /// Picks the item already showing this interactive, or else the last free item in list order,
    /// or else a new clone. Example: with items A (READY), B (showing X) and C (READY), displaying
    /// Y picks C, and displaying X stops at B.
    /// </summary>
    private void DisplayInteractive( AbstractPadInteractive interactive, bool target )
    {
        RadarItemUI radarItem = null;

        foreach ( RadarItemUI currentItem in radarItems )
        {
            if ( currentItem.UseInteractive( interactive ) )
            {
                radarItem = currentItem;
                break;
            }
            else if ( currentItem.IsAvailable() )
            {
                radarItem = currentItem;
            }
        }
        if ( radarItem == null )
        {
            // The clone is placed under the template's parent and initialised before it is added
            // to the pool.
            radarItem = Instantiate( radarItemTemplate, radarItemTemplate.transform.parent );
            radarItem.Init();
            radarItems.Add( radarItem );
        }

        radarItem.DisplayInteractive( interactive, target );
    }

    public void LateLoop()
    {
        GameController gameController = GameController.GetInstance();
        Camera mainCamera = gameController.GetCameraController().GetCamera();
        // Example: game time 7.5 and loop time 2 give 1.5 / 2 = 0.75 as the curve input.
        float newPointAlpha = newPointCurve.Evaluate( gameController.GetGameTime() % newPointLoopTime / newPointLoopTime );
        foreach ( RadarItemUI radarItem in radarItems )
            radarItem.LateLoop( mainCamera, newPointAlpha );
    }

    public void CleanOnPlaceChange()
    {
        foreach ( RadarItemUI radarItem in radarItems )
            radarItem.CleanOnPlaceChange();
    }

    /// <summary>
    /// Any item that is not READY counts, including ones that are still animating in or out.
    /// </summary>
    public bool IsDisplayed()
    {
        foreach ( RadarItemUI radarItem in radarItems )
        {
            if ( !radarItem.IsAvailable() )
                return true;
        }

        return false;
    }
}
