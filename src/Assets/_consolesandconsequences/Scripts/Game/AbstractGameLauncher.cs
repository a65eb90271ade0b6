/*
 * Base component for objects that can attempt to start the game.
 */
using UnityEngine;

public abstract class AbstractGameLauncher : MonoBehaviour
{
    public abstract void TryLaunchGame();
}
