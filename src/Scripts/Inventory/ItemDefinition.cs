using UnityEngine;

/// <summary>
/// Asset describing one inventory item: its level, type, sprite, pulse flag and the conditions that
/// decide whether the player owns it.
/// </summary>
public class ItemDefinition : ScriptableObject
{
	public LevelColorType level;
	public ItemType itemType;

	public bool sumConditions;
	public AbstractInteractiveState.OperadedOperator sumOperator;
	public int sumValue;
	public AbstractInteractiveState.InteractiveOperation[] conditions;
	public AbstractInteractiveState.InteractiveOperation[] conditionsMinus;
	public Sprite sprite;

	public bool simu;

	public bool pulse;

	public bool IsOwned()
	{
		return IsOwned(GameController.GetInstance().GetPlaceController().GetCurrentPlace().simu);
	}

	/// <summary>
	/// Ownership first requires the item's simu flag to equal the place's simu flag.
	/// </summary>
	private bool IsOwned(bool onSimu)
	{
		if (simu != onSimu)
		{
			return false;
		}

		// Counting mode adds 1 per valid condition and subtracts 1 per valid conditionsMinus
		// entry. For example, three valid and one valid minus give 2, which sumOperator then
		// compares with sumValue.
		if (sumConditions)
		{
			int res = 0;
			foreach (AbstractInteractiveState.InteractiveOperation condition in conditions)
			{
				if (condition.IsValid())
				{
					++res;
				}
			}
			foreach (AbstractInteractiveState.InteractiveOperation condition in conditionsMinus)
			{
				if (condition.IsValid())
				{
					--res;
				}
			}
			return AbstractInteractiveState.OperationResult(sumOperator, res, sumValue);
		}

		// Otherwise every condition must be valid; an empty array counts as owned.
		foreach (AbstractInteractiveState.InteractiveOperation condition in conditions)
		{
			if (!condition.IsValid())
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// A null place means the item is hidden.
	/// </summary>
	public bool DisplayOnInventory(Place currentPlace)
	{
		return currentPlace != null && currentPlace.levelColorType == level && IsOwned(currentPlace.simu);
	}
}
