// Stand-in for the Unity engine: video playback (UnityEngine.Video). No picture is decoded: a clip plays for its length as game time advances.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length;
    }

    public class VideoPlayer : Behaviour
    {
        private bool playing;
        private float startTime;

        public VideoClip clip;

        /// Seconds played since Play.
        public double time { get { return playing ? Time.time - startTime : 0.0; } }

        public bool isPlaying { get { return playing && clip != null && time < clip.length; } }

        public void Play()
        {
            playing = true;
            startTime = Time.time;
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
