/*
 * Abstract base for decor animations driven through init, resume and loop calls.
 */
using UnityEngine;

public abstract class AbstractDecorsAnimation : MonoBehaviour
{
	public abstract void Init();

	public abstract void Resume();

	public abstract void Loop();
}
