// Stand-in for Unity's post-processing stack (UnityEngine.Rendering.PostProcessing). No effect is drawn: the layer keeps its anti-aliasing settings.
namespace UnityEngine.Rendering.PostProcessing
{
    public class FastApproximateAntialiasing
    {
        public bool fastMode;
    }

    public class SubpixelMorphologicalAntialiasing
    {
        public enum Quality { Low, Medium, High }

        public Quality quality = Quality.High;
    }

    public class PostProcessLayer : MonoBehaviour
    {
        public enum Antialiasing { None, FastApproximateAntialiasing, SubpixelMorphologicalAntialiasing }

        public Antialiasing antialiasingMode;
        public FastApproximateAntialiasing fastApproximateAntialiasing = new FastApproximateAntialiasing();
        public SubpixelMorphologicalAntialiasing subpixelMorphologicalAntialiasing = new SubpixelMorphologicalAntialiasing();
    }
}
