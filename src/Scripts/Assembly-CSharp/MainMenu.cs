using UnityEngine;

/// <summary>
/// Menu principal : écran titre et pause. Il tient tous les menus, n'en affiche qu'un à la fois et passe de l'un à l'autre par l'animation du swapper
/// </summary>
public class MainMenu : MonoBehaviour
{
	public void Init()
	{
		AbstractPlateform plateformController = GameController.GetInstance().GetPlateformController();
		this.swapper.Init();
		this.rootMenu.Init();
		this.selectSaveMenu.Init();
		this.playMenu.Init();
		this.deleteSaveMenu.Init();
		this.pauseMenu.Init();
		this.confirmQuitMenu.Init();
		this.optionMenu.Init();
		this.optionAudioMenu.Init();
		this.optionControlsMenu.Init();
		this.optionImageMenu.Init();
		this.optionVideoMenu.Init();
		this.eulaMenu.Init();
		foreach (I18nText i18nText in this.i18nTexts)
		{
			i18nText.Init(plateformController.GetOptions().i18n, plateformController.GetI18nPlateformType());
		}
		this.currentMenu = null;
		this.needQuitPause = false;
		this.waitPressButton = false;
		this.pressButton.SetActive(false);
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Boucle du menu principal : attend l'appui sur un bouton de l'écran titre, puis fait vivre le menu courant
	/// </summary>
	public void Loop()
	{
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		if (this.waitPressButton)
		{
			GameController instance = GameController.GetInstance();
			InputsController inputsController = instance.GetInputsController();
			if (inputsController.IsShortcutValid() || inputsController.OnUiClic())
			{
				this.waitPressButton = false;
				this.pressButton.SetActive(false);
				inputsController.DisplayCursor(true);
				instance.PlayGlobalSound("Play_generic_valid", false);
				if (instance.GetPlateformController().IsEulaAccepted())
				{
					this.Swap(this.rootMenu, true);
				}
				else
				{
					this.Swap(this.eulaMenu, true);
				}
			}
		}
		else if (this.currentMenu != null)
		{
			this.currentMenu.Loop();
		}
	}

	/// <summary>
	/// Affiche le menu de l'écran titre, qui attend d'abord l'appui sur un bouton
	/// </summary>
	public void Show()
	{
		base.gameObject.SetActive(true);
		this.waitPressButton = true;
		this.pressButton.SetActive(true);
	}

	/// <summary>
	/// Met le jeu en pause (s'il n'y est pas déjà, par le journal ou l'inventaire) et ouvre le menu de pause
	/// </summary>
	public void ShowPause()
	{
		PauseController pauseController = GameController.GetInstance().GetPauseController();
		if (!pauseController.InPause())
		{
			pauseController.EnterPause(false, false, true);
			this.needQuitPause = true;
		}
		base.gameObject.SetActive(true);
		this.Swap(this.pauseMenu, true);
	}

	/// <summary>
	/// Ferme le menu principal, et quitte la pause qu'il a ouverte
	/// </summary>
	public void Hide()
	{
		if (this.currentMenu != null)
		{
			this.currentMenu.Hide();
			this.currentMenu = null;
		}
		this.swapper.Hide();
		this.waitPressButton = false;
		this.pressButton.SetActive(false);
		base.gameObject.SetActive(false);
		if (this.needQuitPause)
		{
			GameController.GetInstance().GetPauseController().ExitPause();
			this.needQuitPause = false;
		}
	}

	/// <summary>
	/// Lance l'animation de passage vers un autre menu (null ferme le menu principal à la fin de l'animation)
	/// </summary>
	/// <param name="newMenu">Le menu suivant</param>
	/// <param name="next">true pour aller en avant, false pour revenir en arrière</param>
	public void Swap(AbstractMainMenu newMenu, bool next)
	{
		if (next)
		{
			this.swapper.Next(newMenu);
		}
		else
		{
			this.swapper.Prev(newMenu);
		}
	}

	/// <summary>
	/// Remplace le menu courant (appelé au milieu de l'animation du swapper). Les options modifiées sont sauvegardées en quittant un menu
	/// </summary>
	public void SetNewCurrentMenu(AbstractMainMenu newMenu)
	{
		AbstractMainMenu previousMenu = this.currentMenu;
		if (previousMenu != null)
		{
			AbstractPlateform plateformController = GameController.GetInstance().GetPlateformController();
			previousMenu.Hide();
			plateformController.GetOptions().TrySaveOptions(plateformController.GetSaveManager());
		}
		this.currentMenu = newMenu;
		if (newMenu != null)
		{
			newMenu.Show(previousMenu);
		}
	}

	public void GoToPreviousMenu()
	{
		if (this.currentMenu != null)
		{
			this.currentMenu.GoToPreviousMenu();
		}
	}

	public void Translate(I18nType i18n, I18nPlateformType i18nPlateformType)
	{
		foreach (I18nText i18nText in this.i18nTexts)
		{
			i18nText.Translate(i18n, i18nPlateformType);
		}
		this.rootMenu.Translate(i18n, i18nPlateformType);
		this.selectSaveMenu.Translate(i18n, i18nPlateformType);
		this.playMenu.Translate(i18n, i18nPlateformType);
		this.deleteSaveMenu.Translate(i18n, i18nPlateformType);
		this.pauseMenu.Translate(i18n, i18nPlateformType);
		this.confirmQuitMenu.Translate(i18n, i18nPlateformType);
		this.optionMenu.Translate(i18n, i18nPlateformType);
		this.optionAudioMenu.Translate(i18n, i18nPlateformType);
		this.optionControlsMenu.Translate(i18n, i18nPlateformType);
		this.optionImageMenu.Translate(i18n, i18nPlateformType);
		this.optionVideoMenu.Translate(i18n, i18nPlateformType);
		this.eulaMenu.Translate(i18n, i18nPlateformType);
	}

	public bool IsOpen()
	{
		return base.gameObject.activeSelf;
	}

	public bool IsOnAnimation()
	{
		return this.swapper.IsOnAnimation();
	}

	/// <summary>
	/// Vrai tant que l'écran titre attend l'appui sur un bouton (la manette n'est pas encore choisie)
	/// </summary>
	public bool WaitPressButton()
	{
		return this.waitPressButton;
	}

	/// <summary>
	/// Le menu affiché, que la manette parcourt (null pendant l'attente de l'appui sur un bouton)
	/// </summary>
	public AbstractMainMenu GetCurrentMenu()
	{
		return this.currentMenu;
	}

	public MainMenuSwapper swapper;

	public GameObject pressButton;

	public I18nText[] i18nTexts;

	public RootMainMenu rootMenu;

	public SelectSaveMainMenu selectSaveMenu;

	public PlayMainMenu playMenu;

	public DeleteSaveMainMenu deleteSaveMenu;

	public PauseMainMenu pauseMenu;

	public ConfirmQuitMenu confirmQuitMenu;

	public OptionsMainMenu optionMenu;

	public OptionsAudioMenu optionAudioMenu;

	public OptionsControlsMenu optionControlsMenu;

	public OptionsImageMenu optionImageMenu;

	public OptionsVideoMenu optionVideoMenu;

	public EulaMenu eulaMenu;

	private AbstractMainMenu currentMenu;

	private bool waitPressButton;

	private bool needQuitPause;
}
