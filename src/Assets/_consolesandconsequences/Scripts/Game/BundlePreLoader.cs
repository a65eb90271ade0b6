/*
 * Holds inspector references to the game's template components and per-type PNJ skins, and maps a
 * PNJSkinType to its skin field.
 */
using UnityEngine;

public class BundlePreLoader : MonoBehaviour
{
    public GameController gameController;
    public PlayerController player;
    public Journal journal;
    public Inventory inventory;
    public TerminalUI terminal;
    public VisiocodeUI visiocode;
    public PetSkinLoader petSkinLoader;

    [Header("PNJ SKINS")]
    public PNJSkin devotSkin;
    public PNJSkin enfantSkin;
    public PNJSkin mendiantSkin;
    public PNJSkin guerrierSkin;
    public PNJSkin bardeHommeSkin;
    public PNJSkin bardeFemmeSkin;
    public PNJSkin gardeEliteSkin;
    public PNJSkin monstreSkin;
    public PNJSkin alchimisteSkin;
    public PNJSkin reclusSkin;

    /// <summary>
    /// Switches over the ten listed skin types, one field each; any other value falls back to
    /// devotSkin, as does DEVOT itself.
    /// </summary>
    public PNJSkin GetSkin(PNJSkinType type)
    {
        switch (type)
        {
            case PNJSkinType.DEVOT:
                return devotSkin;

            case PNJSkinType.ENFANT:
                return enfantSkin;

            case PNJSkinType.GUERRIER:
                return guerrierSkin;

            case PNJSkinType.BARDE_FEMME:
                return bardeFemmeSkin;

            case PNJSkinType.BARDE_HOMME:
                return bardeHommeSkin;

            case PNJSkinType.MENDIANT:
                return mendiantSkin;

            case PNJSkinType.GARDE_ELITE:
                return gardeEliteSkin;

            case PNJSkinType.MONSTRE:
                return monstreSkin;

            case PNJSkinType.ALCHIMISTE:
                return alchimisteSkin;

            case PNJSkinType.RECLUS:
                return reclusSkin;

            default:
                return devotSkin;
        }
    }
}
