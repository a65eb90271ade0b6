// The start: does the engine's part and no more. It loads the first scene as the engine would
// (SplashScreen, its two video players, the loader's Animator and the GameLauncher that the loader's
// animation calls), then runs the stand-in's player loop frame by frame.
using System;
using UnityEngine;
using UnityEngine.Video;

public static class Program
{
    // The loader's animation reaches its event once a second.
    private const int FramesPerLoaderEvent = 60;

    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
        StandInEngine.SceneRequested += scene => Console.WriteLine("[scene] " + scene);

        GameObject splashObject = new GameObject("SplashScreen");
        splashObject.SetActive(false);
        SplashScreen splash = splashObject.AddComponent<SplashScreen>();
        splash.splashScreenPublisher = CreateVideoPlayer("Publisher", splashObject.transform);
        splash.splashScreenDevelopper = CreateVideoPlayer("Developper", splashObject.transform);
        GameObject loaderObject = new GameObject("Loader");
        loaderObject.transform.SetParent(splashObject.transform);
        splash.loader = loaderObject.AddComponent<Animator>();
        GameLauncher gameLauncher = loaderObject.AddComponent<GameLauncher>();
        gameLauncher.gameLauncher = splash;
        splashObject.SetActive(true);

        for (int frame = 1; frame <= frames; frame++)
        {
            StandInEngine.Frame();
            if (frame == 1)
            {
                Console.WriteLine("[platform] " + AbstractPlateform.GetCurrentPlateform().GetType().Name);
            }
            if (loaderObject != null && loaderObject.activeInHierarchy && frame % FramesPerLoaderEvent == 0)
            {
                gameLauncher.TryLaunchGame();
            }
        }
        Console.WriteLine("[end] " + frames + " frames");
        return 0;
    }

    private static AbstractVideoPlayer CreateVideoPlayer(string name, Transform parent)
    {
        GameObject videoObject = new GameObject(name);
        videoObject.transform.SetParent(parent);
        UnityVideoPlayer player = videoObject.AddComponent<UnityVideoPlayer>();
        player.videoPlayer = videoObject.AddComponent<VideoPlayer>();
        player.videoPlayer.clip = new VideoClip { name = name, length = 3.0 };
        return player;
    }
}
