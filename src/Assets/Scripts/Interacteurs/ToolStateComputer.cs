/*
 * Gives each ActionInteractive in allActions a distinct slot from 1 to 4, 0 meaning none, and
 * resets the group when a resumed action shares its state.
 */
using UnityEngine;

public class ToolStateComputer : AbstractStateComputer
{
	public ActionInteractive[] allActions;

	public override int ResumeState(ActionInteractive currentAction)
	{
		bool isAlreadyUsed = false;
		foreach (var action in allActions)
		{
			// Any shared value counts, including two actions both at 0.
			if (action.GetInstanceID() != currentAction.GetInstanceID() && action.GetState() == currentAction.GetState())
			{
				isAlreadyUsed = true;
				break;
			}
		}

		if (isAlreadyUsed)
		{
			// All actions return to their initial states and the inventory is refreshed.
			foreach (var action in allActions)
			{
				action.ForceState(action.initialState, false);
			}
			GameController gameController = GameController.GetInstance();
			gameController.GetUIController().inventoryUI.RefreshItems(false, false, gameController.GetPlaceController().GetCurrentPlace());
		}

		return currentAction.GetState();
	}

	public override int ComputeState(ActionInteractive currentAction)
	{
		// Lowest state not held by any action, e.g. held {1, 3} gives 2; 0 when 1 to 4 are all
		// taken.
		for (int state = 1; state <= 4; state++)
		{
			bool stateOK = true;
			foreach (var action in allActions)
			{
				if (action.GetState() == state)
				{
					stateOK = false;
					break;
				}
			}

			if (stateOK)
			{
				return state;
			}
		}

		return 0;
	}
}
