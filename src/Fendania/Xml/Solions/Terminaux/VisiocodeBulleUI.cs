/*
 * Holds the bubble of rune slots the player fills in on a visiocode lock, and judges the entry.
 * Resume sizes the slots to the target inscription. EnterRune fills the slots left to right and
 * validates once no displayed slot remains. The end of the validator animation comes back through
 * OnValidEnd or OnUnvalidEnd, which lift the onAnimation lock that blocks input in the meantime.
 * LateLoop keeps every validator image the same colour.
 */
using System.Collections.Generic; 
using UnityEngine;
using UnityEngine.UI;

public class VisiocodeBulleUI: MonoBehaviour
{
	public VisiocodeRuneUI runeTemplate;
	public RectTransform runeLayoutRect;
	public RectTransform bulleLayoutRect;
	public Animator validateurAnimator;
	public Image leftValidateurImg;
	public Image rightValidateurImg;

	List<VisiocodeRuneUI> runes;
	Inscription[] altSolutions;

	int cursorPosition;
	bool isValid;
	bool onAnimation;

	public void Init()	
	{
		runeTemplate.Init();

		// runeTemplate itself is the first slot and clones are appended after it, so the list only
		// ever grows.
		runes = new List<VisiocodeRuneUI>();
		runes.Add(runeTemplate);

		cursorPosition = 0;
		onAnimation = false;
		isValid = false;

		gameObject.SetActive(false); 
	} 

	public void Resume(Inscription inscription, Inscription[] newAltSolutions)
	{
		LanguageData language = GameController.GetInstance().GetLanguageController().GetLanguageData(inscription.inscription.language);
		int index = 0;

		gameObject.SetActive(true);

		cursorPosition = 0;
		altSolutions = newAltSolutions;

		// Clones slots until there is one per target rune; surplus slots left from a longer
		// earlier inscription are hidden below, not destroyed.
		while(runes.Count < inscription.inscription.runes.Length)
		{ 
			VisiocodeRuneUI newRune = Object.Instantiate(runeTemplate, runeTemplate.transform.parent);
			newRune.Init();
			runes.Add(newRune);
		}

		foreach(VisiocodeRuneUI rune in runes)
		{ 
			if(index < inscription.inscription.runes.Length)
			{ 
				// cursorPosition was just reset to 0, so no slot is pre-filled: slot 0 gets the
				// cursor and the rest show as empty.
				rune.Show(language.GetRuneData(inscription.inscription.runes[index]), index < cursorPosition,cursorPosition == index);
			} 

			else
			{ 
				rune.Hide();
			}

			index++;
		}

		LayoutRebuilder.ForceRebuildLayoutImmediate(runeLayoutRect);
		LayoutRebuilder.ForceRebuildLayoutImmediate(bulleLayoutRect);
 
		validateurAnimator.gameObject.SetActive(true);
		onAnimation = false;
		isValid = false;
	} 

	public void Hide()
	{ 
		onAnimation = false;
		isValid = false;

		foreach(VisiocodeRuneUI rune in runes)
		{ 
			rune.Hide();
		}
		validateurAnimator.gameObject.SetActive(false);

		gameObject.SetActive(false);
	}

	public void EnterRune(RuneData runeData)
	{ 
		if(!onAnimation)
		{ 
			VisiocodeRuneUI[] displayedRune = runes.ToArray();

			// On ajoute la rune
			if(cursorPosition < displayedRune.Length && displayedRune[cursorPosition].IsDisplayed())
			{ 
				displayedRune[cursorPosition].SetRune(runeData);
				cursorPosition ++;
			}

			// Si il reste des runes à remplir
			if(cursorPosition < displayedRune.Length && displayedRune[cursorPosition].IsDisplayed())
			{ 
				GameController.GetInstance().PlayGlobalSound("Play_runes_snap", false);
				displayedRune[cursorPosition].Select();
			} 
			// Sinon on vérifie
			else
			{ 
				isValid = true;
				bool isInMainSolution = true;
				bool isInAlt = false;

				 foreach(VisiocodeRuneUI rune in runes)
				{ 
					// Hidden slots report valid, so only the displayed slots must match their
					// target runes.
					if(!rune.IsValid())
					{ 
						isInMainSolution = false;
						break;
					}
				}

				// Si on a une solution alternative, on boucle a travers les solutions alternatives 
				if(!isInMainSolution && altSolutions != null)
				{ 
					foreach(Inscription altSolution in altSolutions)
					{ 
						isInAlt = true;

						// Compares the alternative position by position with the chosen runes.
						// Reaching a hidden slot ends the comparison as a match, while an
						// alternative longer than the slot list fails.
						for(int i = 0; i < altSolution.inscription.runes.Length; i++)
						{ 
							if(i < displayedRune.Length && !displayedRune[i].IsDisplayed())
							{ 
								break;
							}

							if(i >= displayedRune.Length || !displayedRune[i].IsSelectedRuneData(altSolution.inscription.runes[i]))
							{ 
								isInAlt = false;
								break;
							}
						}

						if(isInAlt)
						{ 
							break;
						}
					}
				}

				isValid = isInAlt || isInMainSolution;

				if(isValid)
				{ 
					GameController.GetInstance().PlayGlobalSound("Play_runes_glow", false);
					validateurAnimator.SetTrigger("Valid");
				} 
				else
				{ 
					GameController.GetInstance().PlayGlobalSound("Play_runes_incorrect", false);
					validateurAnimator.SetTrigger("Unvalid");
				}
				// Blocks further input until the validator animation reports that it has ended.
				onAnimation = true;

			}
		}
	}

	public void LateLoop()
	{ 
		if(validateurAnimator.gameObject.activeSelf)
		{ 
			// Copies the right validator image's colour to the left one and to every rune, so
			// animating that one colour drives the whole bubble.
			leftValidateurImg.color = rightValidateurImg.color;

			foreach(VisiocodeRuneUI rune in runes)
			{ 
				rune.ChangeValidateurColor(rightValidateurImg.color);
			}
		}
	}

	public void OnValidEnd()
	{ 
		onAnimation = false;
	}

	public void OnUnvalidEnd()
	{ 
		// After a wrong entry the cursor returns to the start: the first displayed slot is
		// selected and the others are emptied.
		bool first = true;
		onAnimation = false;
		cursorPosition = 0;

		foreach(VisiocodeRuneUI rune in runes)
		{ 
			if(rune.IsDisplayed())
			{ 
				if(first)
				{ 
					rune.Select();
					first = false;
				}
				else
				{ 
					rune.Clean();
				}
			}
		}
	}

	public bool IsValid()
	{ 
		return isValid;
	}

	public bool IsOnAnimation()
	{ 
		return onAnimation;
	}

	public List<VisiocodeRuneUI> GetRunes()
	{ 
		return runes;
	}
}
