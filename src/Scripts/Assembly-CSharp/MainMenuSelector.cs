using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sélecteur du menu principal : choisit une valeur parmi une liste de textes avec les flèches gauche et droite
/// </summary>
public class MainMenuSelector : AbstractMainMenuSelector
{
	public void Init(int defaultValue)
	{
		this.left.Init(this);
		this.right.Init(this);
		this.over.Init(this);
		this.SetCurrentValue(defaultValue);
	}

	/// <summary>
	/// Donne les textes des valeurs et la police de la langue
	/// </summary>
	/// <param name="newValues">Les textes, un par valeur</param>
	/// <param name="i18n">La langue courante</param>
	/// <param name="init">Vrai à l'initialisation du menu, pour garder l'interligne d'origine</param>
	public void SetValues(string[] newValues, I18nType i18n, bool init)
	{
		if (init)
		{
			this.initialLineSpacing = this.valueText.lineSpacing;
		}
		this.values = newValues;
		this.valueText.font = this.fontDefinition.GetFont(i18n);
		this.valueText.lineSpacing = I18nText.GetSpacing(i18n, this.initialLineSpacing);
		this.valueText.text = this.values[this.currentValue];
	}

	public void InitRoll()
	{
		this.left.InitRoll();
		this.right.InitRoll();
		this.over.InitRoll();
		this.onOver = false;
	}

	public void ForceExit()
	{
		this.left.ForceExit();
		this.right.ForceExit();
		this.over.ForceExit();
	}

	public void Loop()
	{
		this.left.LoopRoll();
		this.right.LoopRoll();
		this.over.LoopRoll();
		bool shouldBeOver = this.left.IsOver() || this.right.IsOver() || this.over.IsOver();
		if (shouldBeOver != this.onOver)
		{
			this.overAnimator.ResetTrigger("RollOver");
			this.overAnimator.ResetTrigger("RollOut");
			this.overAnimator.SetTrigger(shouldBeOver ? "RollOver" : "RollOut");
			this.onOver = shouldBeOver;
		}
	}

	public override bool IsOver()
	{
		return this.onOver;
	}

	public int GetCurrentValue()
	{
		return this.currentValue;
	}

	/// <summary>
	/// Change la valeur affichée sans prévenir le menu
	/// </summary>
	public void SetCurrentValue(int newCurrentValue)
	{
		this.currentValue = Mathf.Clamp(newCurrentValue, 0, this.values.Length - 1);
		this.valueText.text = this.values[this.currentValue];
		this.left.UpdateImage();
		this.right.UpdateImage();
	}

	public void TryUpdateValue(int newValue)
	{
		if (this.GetCurrentValue() != newValue)
		{
			this.SetCurrentValue(newValue);
		}
	}

	public override void OnLeftClic()
	{
		this.SetCurrentValue(this.currentValue - 1);
		this.menu.OnClic(this.buttonId);
	}

	public override void OnRightClic()
	{
		this.SetCurrentValue(this.currentValue + 1);
		this.menu.OnClic(this.buttonId);
	}

	public override bool CanLeftClic()
	{
		return this.currentValue > 0;
	}

	public override bool CanRightClic()
	{
		return this.currentValue < this.values.Length - 1;
	}

	public Text valueText;

	public FontDefinition fontDefinition;

	private string[] values;

	private int currentValue;

	private float initialLineSpacing;

	private bool onOver;
}
