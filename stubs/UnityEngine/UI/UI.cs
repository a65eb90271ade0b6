// Stand-in for the Unity engine: canvases and the UI components (UnityEngine.UI). Nothing is drawn or laid out; each keeps the text, colour, sprite and settings given it.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public int sortingOrder;
        public bool pixelPerfect;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public Material material;
        public bool raycastTarget = true;

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// The canvas that the graphic is drawn on.
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;

        /// Gives the element the size of its sprite.
        public void SetNativeSize()
        {
            if (sprite != null)
            {
                rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
            }
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
        public float lineSpacing = 1f;
    }

    public class Selectable : UIBehaviour { }

    public class InputField : Selectable
    {
        public string text = "";
        /// Set while the field has the keyboard.
        public bool isFocused;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public TextAnchor childAlignment;
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class ContentSizeFitter : UIBehaviour { }

    public static class LayoutRebuilder
    {
        /// Layouts are not computed here: the elements keep the sizes and places given them.
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
