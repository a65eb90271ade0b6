// Stand-in for the Unity engine: RectTransform, the Transform of a UI element, with its size.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        /// <summary>Size of the rectangle (anchors together, as a new RectTransform has them).</summary>
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        /// <summary>The rectangle around the pivot, which sits in its middle.</summary>
        public Rect rect
        {
            get { return new Rect(-sizeDelta.x * 0.5f, -sizeDelta.y * 0.5f, sizeDelta.x, sizeDelta.y); }
        }
    }
}
