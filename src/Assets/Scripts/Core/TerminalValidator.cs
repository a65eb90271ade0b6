/*
 * Relays valid and invalid end events to the link panel of the terminal UI reached through the
 * game controller.
 */
using UnityEngine;

public class TerminalValidator : MonoBehaviour
{
	public void OnValidEnd()
	{
		GameController.GetInstance().GetUIController().GetTerminalUI().terminalLinkUI.OnValidEnd();
	}
	
	public void OnUnvalidEnd()
	{
		GameController.GetInstance().GetUIController().GetTerminalUI().terminalLinkUI.OnUnvalidEnd();
	}
}
