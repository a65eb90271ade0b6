using UnityEngine;

/// <summary>
/// Lecteur de vidéo utilisé par les écrans de splash screen
/// </summary>
public abstract class AbstractVideoPlayer : MonoBehaviour
{
    /// <summary>
    /// Prépare la vidéo sans la lancer
    /// </summary>
    public abstract void Init();

    /// <summary>
    /// Lance la vidéo
    /// </summary>
    public abstract void Play();

    /// <summary>
    /// Arrête la vidéo
    /// </summary>
    public abstract void Stop();

    /// <summary>
    /// Est ce que la vidéo est en cours de lecture
    /// </summary>
    /// <returns>true si la vidéo joue</returns>
    public abstract bool IsPlaying();

    /// <summary>
    /// Met à jour le lecteur à chaque frame
    /// </summary>
    public abstract void Loop();
}
