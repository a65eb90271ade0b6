/*
 * Exposes TryLaunchGame on a component and forwards it unchanged to the assigned gameLauncher.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameLauncher : MonoBehaviour
{
    public AbstractGameLauncher gameLauncher;

    public void TryLaunchGame()
    {
        gameLauncher.TryLaunchGame();
    }
}
