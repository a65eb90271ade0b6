/*
 * Per-object combining settings, with a root transform that falls back to this object's own
 * transform when none is set.
 */
using UnityEngine;

public class DecorsCombinable : MonoBehaviour
{
	public float nbGroupX;
	public float nbGroupZ;
	public int nbVertexMax;
	public bool animated;
	public bool onlyCombineFX;
	public Transform rootCombine;

	public Transform GetRootCombine()
	{
		if (rootCombine == null)
		{
			return transform;
		}
		return rootCombine;
	}
}
