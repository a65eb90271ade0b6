using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

/// <summary>
/// Gestionnaire de la qualité du jeu, applique les qualité du lieu courant
/// </summary>
public class QualityController
{
    /// <summary>
    /// Les différents types d'amélioration des décors
    /// </summary>
    public enum DecorsOptimizerMode
    {
        NO,
        MERGE_ONLY,
        SIMPLIFY_OLNY,
        BOTH
    }
    
    /// <summary>
    /// Les différents niveaux de qualité des décors distinguer par la lightmap en qualité utilisé
    /// <para> GEN8_LOW part du principe que la machine est en dessous des caractéristiques mini Xbox one / PS4 </para>
    /// <para> La qualité s'adapte cependant à l'état du jeu en cours (performance vs qualité)</para>
    /// </summary>
    public enum GenerationLevel
    {
        GEN8_LOW, GEN8, GEN9
    }
    
    /// <summary>
    /// Les différents niveaux de qualité général du jeu (le niveau peut être déduit du niveau actuel)
    /// </summary>
    public enum QualityMode
    {
        /// <summary>
        /// COUNT is not a real mode. Loop sends it to the default branch, like HIGH.
        /// </summary>
        LOW, MEDIUM, HIGH, COUNT
    }

    /// <summary>
    /// La qualité anti-aliasing actuelle
    /// </summary>
    private SubpixelMorphologicalAntialiasing.Quality aaQuality;
    /// <summary>
    /// La qualité des shadows
    /// </summary>
    private ShadowResolution shadowResolution;
    
    /// <summary>
    /// Le mode fast (fxaa)
    /// </summary>
    private bool fastMode;

    /// <summary>
    /// Le lieu précédemment verifié
    /// </summary>
    private Place previousPlace;
    
    /// <summary>
    /// Est ce que la qualité a été verrouillé manuellement
    /// </summary>
    private bool lockQuality;

    /// <summary>
    /// Construit le gestionnaire de qualité
    /// </summary>
    public QualityController()
    {
        aaQuality = SubpixelMorphologicalAntialiasing.Quality.High;
        shadowResolution = ShadowResolution.VeryHigh;
        previousPlace = null;
        lockQuality = false;
        fastMode = false;
    }

    /// <summary>
    /// Met à jour la qualité du jeu
    /// </summary>
    public void Loop()
    {
        GameController gameController = GameController.GetInstance();
        AbstractPlateform platformManager = gameController.GetPlateformController();
        PostProcessLayer postProcessLayer = gameController.GetCameraController().GetPostProcessLayer();
        QualityMode modeQuality = platformManager.GetQualityMode();
        Place currentPlaceData = gameController.GetPlaceController().GetCurrentPlace();

        // Places are compared by instance id. Entering a new place unlocks quality, so a manual
        // switch lasts only until the next place change.
        if (previousPlace == null || currentPlaceData.GetInstanceID() != previousPlace.GetInstanceID())
        {
            previousPlace = currentPlaceData;
            lockQuality = false;
        }

        if (!lockQuality)
        {
            // LOW and MEDIUM use the place presets. HIGH and COUNT depend on the platform
            // generation.
            switch (modeQuality)
            {
                case QualityMode.MEDIUM:
                    ApplyPlaceQuality(currentPlaceData.mediumQuality);
                    break;
                case QualityMode.LOW:
                    ApplyPlaceQuality(currentPlaceData.lowQuality);
                    break;
                default:
                    switch (platformManager.GetGenerationLevel())
                    {
                        // GEN8_LOW and GEN8 both use gen8Quality. GEN8 then forces VeryHigh
                        // shadows over the preset.
                        case GenerationLevel.GEN8_LOW:
                            ApplyPlaceQuality(currentPlaceData.gen8Quality);
                            break;
                        case GenerationLevel.GEN8:
                            ApplyPlaceQuality(currentPlaceData.gen8Quality);
                            shadowResolution = ShadowResolution.VeryHigh;
                            break;
                        default:
                            // A null quality means SMAA High with VeryHigh shadows. This is used
                            // for GEN9 and any later level.
                            ApplyPlaceQuality(null);
                            break;
                    }
                    break;
            }
        }

        // The post-process layer is written only when it differs from the wanted state, so nothing
        // is reassigned every frame.
        bool needUseFast = fastMode;
        if (needUseFast)
        {
            if (postProcessLayer.antialiasingMode != PostProcessLayer.Antialiasing.FastApproximateAntialiasing)
            {
                postProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.FastApproximateAntialiasing;
                postProcessLayer.fastApproximateAntialiasing.fastMode = true;
            }
        }
        else
        {
            if (postProcessLayer.antialiasingMode != PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing ||
             postProcessLayer.subpixelMorphologicalAntialiasing.quality != aaQuality)
            {
                postProcessLayer.antialiasingMode = PostProcessLayer.Antialiasing.SubpixelMorphologicalAntialiasing;
                postProcessLayer.subpixelMorphologicalAntialiasing.quality = aaQuality;
            }
        }
        
        if (QualitySettings.shadowResolution != shadowResolution)
        {
            QualitySettings.shadowResolution = shadowResolution;
        }
    }

    /// <summary>
    /// Applique la qualité d'un lieu
    /// </summary>
    /// <param name="placeQuality">La nouvelle qualité du jeu en fonction du lieu visité</param>
    private void ApplyPlaceQuality(Place.PlaceQuality placeQuality)
    {
        // Every call clears fastMode, so FXAA survives only while quality is locked.
        if (placeQuality == null)
        {
            aaQuality = SubpixelMorphologicalAntialiasing.Quality.High;
            shadowResolution = ShadowResolution.VeryHigh;
        }
        else if (placeQuality.specificOnZoom && GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom())
        {
            aaQuality = placeQuality.aaQualityZoom;
            shadowResolution = placeQuality.shadowResolutionZoom;
        }
        else
        {

            aaQuality = placeQuality.aaQuality;
            shadowResolution = placeQuality.shadowResolution;
        }
        fastMode = false;
    }

    /// <summary>
    /// Switch l'état de l'antialising
    /// </summary>
    public void SwitchAAQuality()
    {
        // The cycle runs SMAA Low, Medium, High, then FXAA, then back to SMAA Low. The modulo 3
        // covers Low=0 to High=2, and High never reaches it. Any manual switch locks quality until
        // the place changes.
        if (fastMode)
        {
            aaQuality = SubpixelMorphologicalAntialiasing.Quality.Low;
            fastMode = false;
        }
        else
        {
            if (aaQuality == SubpixelMorphologicalAntialiasing.Quality.High)
            {
                aaQuality = SubpixelMorphologicalAntialiasing.Quality.Low;
                fastMode = true;
            }
            else
            {
                aaQuality = (SubpixelMorphologicalAntialiasing.Quality)(((int)aaQuality + 1) % 3);
            }
        }
        lockQuality = true;
    }

    /// <summary>
    /// Switch l'état de la qualité des ombres
    /// </summary>
    public void SwitchShadowResolution()
    {
        // ShadowResolution runs from Low=0 to VeryHigh=3, so VeryHigh wraps back to Low. This also
        // locks quality.
        shadowResolution = (ShadowResolution)(((int)shadowResolution + 1) % 4);
        lockQuality = true;
    }


    /// <summary>
    /// Donne la valeur du niveau d'anti-aliasing actuel
    /// </summary>
    /// <returns> la qualité d'anti-aliasing du niveau courant</returns>
    public String GetAAQuality()
    {
        if (fastMode)
        {
            return "FXAA"; 
        }
        else
        {
            // For example, this gives "SMAA-Medium".
            return "SMAA-" + aaQuality.ToString();
        }
    }

    /// <summary>
    /// Donne la valeur actuelle de la qualité d'ombre
    /// </summary>
    /// <returns>La qualité d'ombre</returns>
    public ShadowResolution GetShadowResolution()
    {
        return shadowResolution;
    }
}
