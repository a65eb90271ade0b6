/*
 * Moves a pad-driven selection over a grid of interactives stored as rows of cells. Both
 * constructors store the grid and place the row and column cursor (i, j) on the initial
 * interactive. Each UpdateSelectedInteractive call receives the current selection by ref. If that
 * selection is missing or unusable, the method reselects one. Otherwise it steps through the grid
 * in the stick's direction and skips unusable cells. The cursor persists between calls. j can
 * exceed the length of a shorter row, so it is clamped whenever a cell is read.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZoomInteractiveBrowser : AbstractPadInteractiveBrowser
{
	/// <summary>
	/// Rows of selectable interactives; rows may differ in length, so a column index is clamped to
	/// each row when read.
	/// </summary>
	private AbstractPadInteractive[][] interactiveTab;

	private AbstractPadInteractive initialPadInteractive;

	/// <summary>
	/// Current row (i) and column (j) of the selection cursor; they persist between calls and also
	/// serve as the loop counters of SearchInitialPadInteractive.
	/// </summary>
	private int i, j;

	public ZoomInteractiveBrowser(MonoBehaviour newInitialPadInteractive, PadInteractiveBrowserLine[] additionnalPadInteractives, int interactiveId) : base(interactiveId.ToString())
	{
		// Entries that GetPadInteractiveFromMono cannot resolve are dropped, and rows left empty
		// are not added, so every stored row has at least one cell.
		List<AbstractPadInteractive[]> list = new List<AbstractPadInteractive[]>();

		foreach (PadInteractiveBrowserLine line in additionnalPadInteractives)
		{
			List<AbstractPadInteractive> intermediateList = new List<AbstractPadInteractive>();

			foreach (MonoBehaviour mono in line.interactive)
			{
				AbstractPadInteractive pad = GetPadInteractiveFromMono(mono);

				if (pad != null)
				{
					intermediateList.Add(pad);
				}
			}

			if (intermediateList.Count > 0)
			{
				list.Add(intermediateList.ToArray());
			}
		}

		interactiveTab = list.ToArray();

		initialPadInteractive = GetPadInteractiveFromMono(newInitialPadInteractive);

		SearchInitialPadInteractive();
	}

	public ZoomInteractiveBrowser(AbstractPadInteractive newInitialPadInteractive, AbstractPadInteractive[][] newInteractiveTab, int interactiveId) : base(interactiveId.ToString())
	{
		// Takes the grid as given, without the filtering done by the other constructor.
		interactiveTab = newInteractiveTab;

		initialPadInteractive = newInitialPadInteractive;

		SearchInitialPadInteractive();
	}

	/// <summary>
	/// Moves the cursor onto the initial interactive, matched by instance id; if it is not in the
	/// grid, the cursor resets to 0,0 and the initial reference is cleared, so the later fallbacks
	/// no longer use it.
	/// </summary>
	private void SearchInitialPadInteractive()
	{
		bool found = false;

		if (initialPadInteractive != null)
		{
			for (i=0;i<interactiveTab.Length;i++)
			{
				AbstractPadInteractive[] line = interactiveTab[i];

				for (j=0;j<line.Length;j++)
				{
					if (line[j].GetInstanceId() == initialPadInteractive.GetInstanceId())
					{
						found = true;

						break;
					}
				}

				if (found)
				{
					break;
				}
			}
		}

		if (!found)
		{
			i = 0;

			j = 0;

			initialPadInteractive = null;
		}
	}

	public override void UpdateSelectedInteractive(ref AbstractPadInteractive selected, global::PadStick padStick, Camera mainCamera, bool isCursorOff)
	{
		// An empty grid or a hidden cursor always clears the selection.
		if ((interactiveTab == null || interactiveTab.Length == 0) || isCursorOff)
		{
			selected = null;

			return;
		}

		bool hasSelected = false;

		// Reselection order: the remembered cell, then the initial interactive, then the usable
		// cell closest in 2D to the initial one.
		if (selected == null || !InteractiveCanBeUsed(selected, mainCamera))
		{
			if (i < interactiveTab.Length && InteractiveCanBeUsed(interactiveTab[i][Mathf.Clamp(j, 0, interactiveTab[i].Length - 1)], mainCamera))
			{
				hasSelected = true;
			}
			else
			{
				if (initialPadInteractive != null && InteractiveCanBeUsed(initialPadInteractive, mainCamera))
				{
					SearchInitialPadInteractive();

					hasSelected = true;
				}
				else if (initialPadInteractive != null)
				{
					Vector3 initialPos = initialPadInteractive.GetCursorWorldPosition();

					float dist = float.MaxValue;

					for (int i2 = 0; i2 < interactiveTab.Length; i2++)
					{
						AbstractPadInteractive[] line = interactiveTab[i2];

						for (int j2 = 0; j2 < line.Length; j2++)
						{
							// Strict less-than keeps the first cell found on equal distances; if
							// no cell is usable, hasSelected stays false and selected is left as
							// it was.
							float newDist = Utils.Distance2D(initialPos, line[j2].GetCursorWorldPosition());

							if (InteractiveCanBeUsed(line[j2], mainCamera) && newDist < dist)
							{
								i = i2;

								j = j2;

								dist = newDist;

								hasSelected = true;
							}
						}
					}
				}
			}
		}
		else
		{
			// A usable selection is moved by the stick; the argument tells GetPadDirection whether
			// the grid has at most one row.
			PadStick.PadDirection padDir = padStick.GetPadDirection(interactiveTab.Length <= 1);

			switch (padDir)
			{
				case PadStick.PadDirection.LEFT:
					// Scans leftward to the first usable cell; if none exists the selection stays
					// put. When j is past the end of a shorter row, the clamp maps those steps
					// onto the row's last cell.
					for (int sj = j - 1; sj >= 0; sj--)
					{
						if (InteractiveCanBeUsed(interactiveTab[i][Mathf.Clamp(sj, 0, interactiveTab[i].Length - 1)], mainCamera))
						{
							j = sj;

							hasSelected = true;

							break;
						}
					}

					break;

				case PadStick.PadDirection.RIGHT:
					for (int sj = j + 1; sj < interactiveTab[i].Length; sj++)
					{
						if (InteractiveCanBeUsed(interactiveTab[i][Mathf.Clamp(sj, 0, interactiveTab[i].Length - 1)], mainCamera))
						{
							j = sj;

							hasSelected = true;

							break;
						}
					}

					break;

				case PadStick.PadDirection.UP:
					// Vertical moves keep j, so the column survives short rows: with j = 4, moving
					// down into a two-cell row selects index 1, and moving back up into a longer
					// row returns to column 4.
					for (int si = i - 1; si >= 0; si--)
					{
						if (InteractiveCanBeUsed(interactiveTab[si][Mathf.Clamp(j, 0, interactiveTab[si].Length - 1)], mainCamera))
						{
							i = si;

							hasSelected = true;

							break;
						}
					}
					break;

				case PadStick.PadDirection.DOWN:
					for (int si = i + 1; si < interactiveTab.Length; si++)
					{
						if (InteractiveCanBeUsed(interactiveTab[si][Mathf.Clamp(j, 0, interactiveTab[si].Length - 1)], mainCamera))
						{
							i = si;

							hasSelected = true;

							break;
						}
					}
					break;
			}
		}

		if (hasSelected)
		{
			selected = interactiveTab[i][Mathf.Clamp(j, 0, interactiveTab[i].Length - 1)];
		}
	}

	public override IEnumerator<AbstractPadInteractive> GetEnumerator()
	{
		foreach (AbstractPadInteractive[] interactives in interactiveTab)
		{
			foreach (AbstractPadInteractive interactive in interactives)
			{
				yield return interactive;
			}
		}
	}

	/// <summary>
	/// Reports the shared pad pointer's position, not the selected interactive's.
	/// </summary>
	public override Vector3 GetCursorPosition()
	{
		return GameController.GetInstance().padPointer.GetCursorPosition();
	}

	public override Vector3 MoveDirection(Vector3 center)
	{

		// Returns zero, so this browser never requests a movement.
		return Vector3.zero;
	}

	/// <summary>
	/// Lists only interactives the player can use, in row order.
	/// </summary>
	public override AbstractPadInteractive[] GetRadarInteractives()
	{
		List<AbstractPadInteractive> list = new List<AbstractPadInteractive>();

		foreach (AbstractPadInteractive[] inters in interactiveTab)
		{
			foreach (AbstractPadInteractive inter in inters)
			{
				if (inter.CanBeUsedByPlayer())
				{
					list.Add(inter);
				}
			}
		}

		return list.ToArray();
	}

	/// <summary>
	/// Applies the same filter as GetRadarInteractives to raw lines without building a browser;
	/// unresolved entries are skipped.
	/// </summary>
	public static AbstractPadInteractive[] GetDefaultRadarInteractives(PadInteractiveBrowserLine[] additionnalPadInteractives)
	{
		List<AbstractPadInteractive> list = new List<AbstractPadInteractive>();

		foreach (PadInteractiveBrowserLine line in additionnalPadInteractives)
		{
			foreach (MonoBehaviour mono in line.interactive)
			{
				AbstractPadInteractive pad = GetPadInteractiveFromMono(mono);

				if (pad != null && pad.CanBeUsedByPlayer())
				{
					list.Add(pad);
				}
			}
		}

		return list.ToArray();
	}

	public static AbstractPadInteractive[] GetDefaultRadarInteractives(AbstractPadInteractive[] interactives)
	{
		List<AbstractPadInteractive> list = new List<AbstractPadInteractive>();

		foreach (AbstractPadInteractive interactive in interactives)
		{
			if (interactive.CanBeUsedByPlayer())
			{
				list.Add(interactive);
			}
		}

		return list.ToArray();
	}
}
