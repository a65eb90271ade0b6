/*
 * Posts the end-link event when terminal linkId reports state 1; ids at or past the array length
 * are ignored.
 */
using UnityEngine;

public class LinkSound : MonoBehaviour
{
	public TerminalSolved[] terminals;

	public void PlayLinkSound(int linkId)
	{
		if (linkId < this.terminals.Length && this.terminals[linkId].GetState() == 1)
		{
			SoundUtils.PostEvent("Play_end_godLink", base.gameObject);
		}
	}
}
