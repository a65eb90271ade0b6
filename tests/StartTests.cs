/*
 * Runs the program's entry point for a given number of frames and checks the splash sequence. When
 * signed in to the platform, both splash sound events are posted and the main scene is requested;
 * when signed out, nothing is posted and the scene is never requested. The assembly attribute runs
 * every test class in sequence, since all of them share one world.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is one world shared by every test: they run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The start, from the first scene's launcher.</summary>
public class StartTests
{
    /// <summary>
    /// Resets the world, records each scene name raised through SceneRequested, and passes the
    /// frame count to Main as its only argument.
    /// </summary>
    private static List<string> Start(int frames)
    {
        World.Reset();
        List<string> scenes = new List<string>();
        StandInEngine.SceneRequested += scene => scenes.Add(scene);
        Program.Main(new[] { frames.ToString() });
        return scenes;
    }

    [Fact]
    public void SignedInSplashPlaysBothVideosThenActivatesTheMainScene()
    {
        // Sign-out sits in finally, so an assertion failure cannot leave later tests signed in.
        SteamManager.SignInForTest(1);
        try
        {
            List<string> scenes = Start(900);
            Assert.Equal(new[] { "Play_Focus_logo", "Play_Fenlato_splashscreen" }, AkSoundEngine.postedEvents.Select(e => e.name).ToArray());
            Assert.Contains("tour", scenes);
            Assert.NotNull(Object.FindObjectOfType<LoadSceneInfos>());
        }
        finally
        {
            SteamManager.SignOutForTest();
        }
    }

    [Fact]
    public void SignedOutSteamWaitsAtTheSplash()
    {
        // The same 900 frames as the signed-in case: without sign-in the scene is never requested
        // and no sound is posted.
        List<string> scenes = Start(900);
        Assert.DoesNotContain("tour", scenes);
        Assert.Empty(AkSoundEngine.postedEvents);
    }
}
