using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Lecteur de vidéo s'appuyant sur le VideoPlayer de Unity
/// </summary>
public class UnityVideoPlayer : AbstractVideoPlayer
{
    /// <summary>
    /// Le lecteur de la scène
    /// </summary>
    public VideoPlayer videoPlayer;

    /// <summary>
    /// Prépare la vidéo sans la lancer
    /// </summary>
    public override void Init()
    {
        videoPlayer.Stop();
    }

    /// <summary>
    /// Lance la vidéo
    /// </summary>
    public override void Play()
    {
        videoPlayer.Play();
    }

    /// <summary>
    /// Arrête la vidéo
    /// </summary>
    public override void Stop()
    {
        videoPlayer.Stop();
    }

    /// <summary>
    /// Est ce que la vidéo est en cours de lecture
    /// </summary>
    /// <returns>true si la vidéo joue</returns>
    public override bool IsPlaying()
    {
        return videoPlayer.isPlaying;
    }

    /// <summary>
    /// Met à jour le lecteur à chaque frame
    /// </summary>
    public override void Loop()
    {
    }
}
