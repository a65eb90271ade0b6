/*
 * Shows a controller-disconnected screen. Show pauses the game only if it was not already paused
 * and records that in needQuitPause. Hide lets the game resume only in that case, so a pause
 * already open stays open. While hidden, Loop keeps the pad image selection ready. While visible,
 * switching to mouse input closes the screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnpluggedUI : MonoBehaviour, AbstractPadUI
{

    public I18nText[] i18nTexts;
    public Image[] padImgs;
    public Image defaultImg;
    /// <summary>
    /// True only while this screen holds a pause it entered itself.
    /// </summary>
    private bool needQuitPause;

    /**
     * Initialise le Canevas UI
     */
    public void Init()
    {
        AbstractPlateform plateformController = GameController.GetInstance().GetPlateformController();
        I18nType i18n = plateformController.GetOptions().i18n;
        I18nPlateformType i18nPlateformType = plateformController.GetI18nPlateformType();
        // Briefly activated so the texts can initialise, then deactivated at the end of Init.
        gameObject.SetActive(true);
        foreach (I18nText i18nText in i18nTexts)
        {
            i18nText.Init(i18n, i18nPlateformType);
        }
        needQuitPause = false;
        gameObject.SetActive(false);
    }

    /**
     * Boucle du UI
     */
	public void Loop()
	{
		if(gameObject.activeSelf)
		{
			if(GameController.GetInstance().GetInputsController().GetControllerType() == InputsController.ControllerType.MOUSE)
			{
				// Switching to mouse input dismisses the screen and releases the pause if Show
				// took it.
				Hide();
			}
		}
		else
		{
            GameController gameController = GameController.GetInstance();
            if (gameController.GetPlateformController().UseGenericPadForUnpluggedUI())
            {
                defaultImg.gameObject.SetActive(true);
                // The generic path shows only the default image and hides every pad image.
                for (int currentImgId = 0; currentImgId < padImgs.Length; currentImgId++)
                {
                    padImgs[currentImgId].gameObject.SetActive(false);
                }
            }
            else
            {
                int controllerId = gameController.GetInputsController().GetControllerImageId();
                defaultImg.gameObject.SetActive(false);
                for (int currentImgId = 0; currentImgId < padImgs.Length; currentImgId++)
                {
                    // Only the image whose index equals the controller image id is shown. For
                    // example, id 2 shows padImgs[2]; an id outside the array shows no image at
                    // all, since the default image is hidden.
                    padImgs[currentImgId].gameObject.SetActive(currentImgId == controllerId);
                }
            }
		}
	}

	/**
	 * Affiche l'écran de manette débranchée et met le jeu en pause
	 */
	public void Show()
	{
		GameController gameController = GameController.GetInstance();
        AbstractPlateform plateformController = GameController.GetInstance().GetPlateformController();
        I18nType i18n = plateformController.GetOptions().i18n;
		if(!gameController.GetPauseController().InPause())
		{
			gameController.GetPauseController().EnterPause(false, false, true);
			// Recorded so Hide can exit the pause; if the game was already paused, Hide leaves it
			// paused.
			needQuitPause = true;
		}
		foreach(I18nText i18nText in i18nTexts)
		{
			i18nText.Translate(i18n, plateformController.GetI18nPlateformType());
		}
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		GameController gameController = GameController.GetInstance();
		gameObject.SetActive(false);
		if(needQuitPause)
		{
			gameController.GetPauseController().ExitPause();
			needQuitPause = false;
		}
	}

	public bool IsOpen()
	{
		return gameObject.activeSelf;
	}

	public AbstractUIBrowser GetBrowser()
	{
		return null;
	}

	public int GetBrowserId()
	{
		// The component's Unity instance id serves as its browser id.
		return GetInstanceID();
	}

	public System.Collections.Generic.IEnumerable<BulleTradUI> GetBulles()
    {
        return null;
    }

}
