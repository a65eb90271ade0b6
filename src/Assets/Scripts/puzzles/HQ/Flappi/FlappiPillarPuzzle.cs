/*
 * Moves one scrolling pillar along its own right axis toward the position captured at Init, with a
 * period of 1.4 units. Each wrap of the period asks FlappiPuzzle for a new variant, and variant -1
 * hides every variant.
 */
using UnityEngine;

public class FlappiPillarPuzzle : MonoBehaviour
{
	public GameObject[] pillarTypes;

	private float currentOffset;
	private Vector3 targetPosition;

	public void Init(int pillarId)
	{
		targetPosition = transform.position;
		Resume(pillarId, null);
	}

	public void Resume(int pillarId, FlappiPuzzle flappiPuzzle)
	{
		if (flappiPuzzle == null)
			SwitchPilarType(-1);
		else
			SwitchPilarType(flappiPuzzle.GetShufflePillarId());
		// Pillars start staggered. Pillar 2 starts at 1.4 + 2 × 0.35 = 2.1, so it stays inactive
		// until its offset falls to 1.4 or below.
		currentOffset = 1.4f + pillarId * 0.35f;
		gameObject.SetActive(false);
		transform.position = targetPosition - transform.right * currentOffset;
	}

	public void Loop(float deltaTime, FlappiPuzzle flappiPuzzle)
	{
		currentOffset -= deltaTime;
		// A while loop is used so that one large step crossing several periods still ends with the
		// offset in 0..1.4, drawing one variant per wrap.
		while (currentOffset < 0)
		{
			currentOffset += 1.4f;
			SwitchPilarType(flappiPuzzle.GetShufflePillarId());
		}
		gameObject.SetActive(currentOffset <= 1.4f);
		transform.position = targetPosition - transform.right * currentOffset;
	}

	private void SwitchPilarType(int currentPilarType)
	{
		for (int i = 0; i < pillarTypes.Length; i++)
			pillarTypes[i].gameObject.SetActive(i == currentPilarType);
	}
}
