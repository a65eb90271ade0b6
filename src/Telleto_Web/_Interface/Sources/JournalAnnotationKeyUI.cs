/*
 * A key of the annotation keyboard. It stores one byte key code per keyboard layout and a KeyDef
 * given by Init, and it shows that definition's character for the current mode. On a UI click it
 * passes the definition to the annotation UI's PressKey. A key without a definition shows an empty
 * label and is not displayed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Touche du clavier d'annotation : son code de touche Windows dans chaque disposition, et le caractère qu'elle écrit
/// </summary>
public class JournalAnnotationKeyUI : RollButtonUI
{
	public Text label;

	public byte keyCodeAZERTY;

	public byte keyCodeQWERTY;

	public byte keyCodeQWERTY_US;

	public byte keyCodeQWERTS;

	private KeyboardConfigDef.KeyDef keyDef;

	public void Init(KeyboardConfigDef.KeyDef newKeyDef)
	{
		keyDef = newKeyDef;
		// Init also resets the roll state.
		InitRoll();
	}

	public byte GetKeyCode(KeyboardType keyboardType)
	{
		switch (keyboardType)
		{
			case KeyboardType.QWERTY_US:
				return keyCodeQWERTY_US;
			case KeyboardType.AZERTY:
				return keyCodeAZERTY;
			case KeyboardType.QWERTS:
				return keyCodeQWERTS;
			default:
				// QWERTY is also the fallback for any other layout value.
				return keyCodeQWERTY;
		}
	}

	/// <summary>
	/// Affiche le caractère de la touche (0 : normal, 1 : majuscule, 2 : alt)
	/// </summary>
	public void Refresh(int keyType)
	{
		label.text = keyDef == null ? "" : keyDef.GetValue(keyType);
	}

	public void Loop()
	{
		LoopRoll();
	}

	public override void CheckClick()
	{
		GameController instance = GameController.GetInstance();
		if (instance.GetInputsController().OnUiClic())
		{
			instance.GetUIController().annotationUI.PressKey(keyDef);
		}
	}

	public override bool IsDisplayed()
	{
		// It also counts as displayed only while the annotation UI is open.
		return keyDef != null && GameController.GetInstance().GetUIController().annotationUI.IsOpen();
	}

	public override InteractiveCursorType GetCursorType()
	{
		return InteractiveCursorType.BUTTON;
	}

	public override AbstractRuneTip GetRuneTip()
	{
		return null;
	}

	public override bool CanOver()
	{
		return true;
	}

	public override bool ForceCusorOn()
	{
		return false;
	}

	public override string GetOverSoundEvent()
	{
		return "Play_generic_hover";
	}

	public override bool DisplayToolTip()
	{
		return false;
	}
}
