/*
 * Captures the rendered screen into a RenderTexture at the end of a frame and passes it to
 * GameController. Textures are cached per screen size and reused. The onScreenShot flag is only
 * changed by StartScreenShot and StopScreenShot, never by the capture itself. Init must run before
 * LaunchScreenShot because the coroutine uses the cache.
 */
using UnityEngine;

public class JournalScreenShooter : MonoBehaviour
{
    /// <summary>
    /// Keyed by size, for example 1920x1080. A later capture at the same size overwrites the
    /// texture that was handed out before.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, RenderTexture> screenShots;

    private bool onScreenShot;
    private RenderTexture screenShot;
    
    public void Init()
    {
        screenShots = new System.Collections.Generic.Dictionary<string, RenderTexture>();
        onScreenShot = false;
    }

	private System.Collections.IEnumerator RecordFrame()
    {
        // Waiting until the end of the frame means the capture holds the fully rendered frame.
        yield return new WaitForEndOfFrame();
        string key = Screen.width.ToString()+ "x" + Screen.height.ToString();
        // A new texture is created only the first time a resolution is seen, so resizing the
        // window adds one entry per new size.
        if(!screenShots.TryGetValue(key, out screenShot))
        {
            screenShot = new RenderTexture(Screen.width, Screen.height, 0, RenderTextureFormat.Default);
            screenShots.Add(key, screenShot);
        }
        ScreenCapture.CaptureScreenshotIntoRenderTexture(screenShot);
        GameController.GetInstance().SetScreenShot(screenShot);
    }

    public void LaunchScreenShot()
    {
        if (GameController.GetInstance() != null)
        {
            StartCoroutine(RecordFrame());
        }
    }

    public void StartScreenShot()
    {
        onScreenShot = true;
    }

    public void StopScreenShot()
    {
        onScreenShot = false;
    }

    public bool IsOnScreenShot()
    {
        return onScreenShot;
    }

    public RenderTexture GetScreenShot()
    {
        return screenShot;
    }
}
