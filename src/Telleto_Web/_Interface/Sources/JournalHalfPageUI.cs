/*
 * Holds one half page's illustration, slots and extra look runes.
 */
using UnityEngine;

public class JournalHalfPageUI : MonoBehaviour
{
	public Sprite illustration;

	public JournalSlotUI[] pageSlots;

	public JournalLookRune[] additionnalPageRunes;
}
