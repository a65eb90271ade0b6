/*
 * Lets the player write a rune's annotation on a note. Init picks the layout matching the current
 * culture and binds the on-screen keys, and Show loads the rune's text with the caret at its end.
 * While the note is active, Loop applies physical typing and pad commands, and LateLoop redraws
 * the text with a caret mark. Every edit goes through AddText or RemoveChar, PressKey adds
 * dead-key combination, and Valid stores the text and asks for a journal save.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Post-it d'annotation d'une rune du journal : le joueur y écrit le sens qu'il devine,
/// au clavier physique ou avec le clavier à l'écran dans la disposition de sa langue
/// </summary>
public class JournalAnnotationUI : MonoBehaviour
{
	private const string CARET = "|";

	public JournalAnnotationKeyLineUI[] keys;

	public KeyboardConfigDef[] keyboardDefs;

	public Image runeImg;

	public Text annotationText;

	/// <summary>
	/// Upper bound on the annotation length in UTF-16 chars; an insertion that would pass it is
	/// dropped whole, not truncated.
	/// </summary>
	public int maxLength;

	private KeyboardConfigDef keyboardDef;

	private RuneData runeData;

	private string annotation;

	/// <summary>
	/// Insertion index into annotation, kept between 0 and annotation.Length so that Insert and
	/// Remove stay in range.
	/// </summary>
	private int caret;

	private int keyType;

	/// <summary>
	/// Key whose output may combine with the next key press. Every edit or caret move clears it, so
	/// while it is set its value sits just before the caret.
	/// </summary>
	private KeyboardConfigDef.KeyDef combinableKey;

	private string combinableValue;

	public void Init()
	{
		string cultureName = CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower();
		keyboardDef = null;
		// The first definition is the fallback, and any later one whose name matches the
		// two-letter culture code replaces it; with code fr and defs en, fr, the result is fr.
		foreach (KeyboardConfigDef def in keyboardDefs)
		{
			if (keyboardDef == null || def.configName.ToLower().Equals(cultureName))
			{
				keyboardDef = def;
			}
		}

		Dictionary<byte, KeyboardConfigDef.KeyDef> keysDef = keyboardDef.GetKeyboardConfig();
		foreach (JournalAnnotationKeyLineUI keyLine in keys)
		{
			foreach (JournalAnnotationKeyUI key in keyLine.keys)
			{
				if (key != null)
				{
					KeyboardConfigDef.KeyDef keyDef;
					// When the layout has no entry for the key code, keyDef stays null and the key
					// is initialised with null.
					keysDef.TryGetValue(key.GetKeyCode(keyboardDef.keyboardType), out keyDef);
					key.Init(keyDef);
				}
			}
		}

		runeData = null;
		annotation = "";
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Ouvre l'annotation de la rune, sauf si la plateforme ouvre son propre clavier virtuel
	/// </summary>
	public void Show(RuneData newRuneData)
	{
		// When the platform opens its own virtual keyboard, this note stays closed and its state
		// is left unchanged.
		if (!GameController.GetInstance().GetPlateformController().OpenVirtualKeyboard(newRuneData))
		{
			runeData = newRuneData;
			annotation = runeData.GetAnnotation(false);
			caret = annotation.Length;
			keyType = keyboardDef.onShiftByDefault ? 1 : 0;
			combinableKey = null;
			runeImg.sprite = runeData.GetLargeRune();
			gameObject.SetActive(true);
			RefreshKeys();
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		foreach (JournalAnnotationKeyLineUI keyLine in keys)
		{
			foreach (JournalAnnotationKeyUI key in keyLine.keys)
			{
				if (key != null)
				{
					key.ForceExit();
				}
			}
		}
	}

	public bool IsOpen()
	{
		return gameObject.activeSelf;
	}

	/// <summary>
	/// Enregistre l'annotation sur la rune et ferme le post-it
	/// </summary>
	public void Valid()
	{
		GameController gameController = GameController.GetInstance();
		Journal journal = gameController.GetJournal();

		runeData.SetAnnotation(annotation);
		Hide();

		if (journal.IsOpened())
		{
			journal.feedBack.Launch();
		}
		gameController.GetPlaceController().GetGameSave().TrySaveJournal();
	}

	public void Loop()
	{
		if (gameObject.activeSelf)
		{
			InputsController inputsController = GameController.GetInstance().GetInputsController();

			// Clavier physique
			foreach (char c in Input.inputString)
			{
				// Backspace deletes the char before the caret, and line breaks are skipped, so
				// physical typing cannot insert them.
				if (c == '\b')
				{
					RemoveChar();
				}
				else if (c != '\n' && c != '\r')
				{
					AddText(c.ToString());
				}
			}

			// Clavier virtuel à la manette
			if (inputsController.VirtualKeyboardShift())
			{
				keyType = keyType == 1 ? 0 : 1;
				RefreshKeys();
			}
			if (inputsController.VirtualKeyboardSpace())
			{
				AddText(" ");
			}
			if (inputsController.VirtualKeyboardBackspace())
			{
				RemoveChar();
			}
			if (inputsController.VirtualKeyboardPrevCaret())
			{
				// Moving the caret drops any pending combination, because its value would no
				// longer sit right before the caret.
				caret = Mathf.Max(caret - 1, 0);
				combinableKey = null;
			}
			if (inputsController.VirtualKeyboardNextCaret())
			{
				caret = Mathf.Min(caret + 1, annotation.Length);
				combinableKey = null;
			}

			foreach (JournalAnnotationKeyLineUI keyLine in keys)
			{
				foreach (JournalAnnotationKeyUI key in keyLine.keys)
				{
					if (key != null)
					{
						key.Loop();
					}
				}
			}

			if (inputsController.VirtualKeyboardValid())
			{
				Valid();
			}
		}
	}

	public void LateLoop()
	{
		if (gameObject.activeSelf)
		{
			annotationText.text = annotation.Insert(caret, CARET);
		}
	}

	/// <summary>
	/// Ecrit le caractère d'une touche du clavier à l'écran ; après une touche morte (ou un kana suivi de ゛),
	/// les deux se combinent quand la disposition le prévoit
	/// </summary>
	public void PressKey(KeyboardConfigDef.KeyDef keyDef)
	{
		string value = keyDef.GetValue(keyType);
		bool combined = false;
		if (combinableKey != null)
		{
			foreach (KeyboardConfigDef.KeyDef.KeyCombinedDef combinedDef in combinableKey.combinedValues)
			{
				// Example: the pending value is a, the pressed key gives b, and an entry has raw
				// ab. The a before the caret is removed and the entry's combined text is inserted
				// in its place.
				if (combinedDef.raw.Equals(combinableValue + value))
				{
					caret -= combinableValue.Length;
					annotation = annotation.Remove(caret, combinableValue.Length);
					value = combinedDef.combined;
					combined = true;
					break;
				}
			}
		}

		int previousLength = annotation.Length;
		AddText(value);
		// A key becomes pending only if its text was really inserted and it was not itself a
		// combination result, so combinations never chain.
		if (!combined && annotation.Length > previousLength && keyDef.canCombine[keyType])
		{
			combinableKey = keyDef;
			combinableValue = value;
		}
	}

	private void AddText(string text)
	{
		combinableKey = null;
		// Example: with maxLength 20 and 19 chars present, inserting ab is rejected entirely; the
		// pending combination is cleared either way.
		if (!string.IsNullOrEmpty(text) && annotation.Length + text.Length <= maxLength)
		{
			annotation = annotation.Insert(caret, text);
			caret += text.Length;
		}
	}

	private void RemoveChar()
	{
		combinableKey = null;
		if (caret > 0)
		{
			caret--;
			annotation = annotation.Remove(caret, 1);
		}
	}

	private void RefreshKeys()
	{
		foreach (JournalAnnotationKeyLineUI keyLine in keys)
		{
			foreach (JournalAnnotationKeyUI key in keyLine.keys)
			{
				if (key != null)
				{
					key.Refresh(keyType);
				}
			}
		}
	}
}
