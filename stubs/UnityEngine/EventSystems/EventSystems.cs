// Stand-in for the Unity engine: the UI event system (UnityEngine.EventSystems). Its raycast finds the enabled UI graphics whose rectangle holds the pointer.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem : UIBehaviour
    {
        /// The event system last enabled.
        public static EventSystem current { get; set; }

        protected virtual void OnEnable()
        {
            current = this;
        }

        protected virtual void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        /// The graphics under the pointer, the top canvas first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            // Unlike Unity, which asks each enabled raycaster (such as a GraphicRaycaster on a
            // canvas) and also sorts hits by depth, this stub needs no raycaster. It checks every
            // Graphic it finds, orders hits only by canvas sorting order and fills only
            // gameObject.
            IEnumerable<Graphic> hits = Object.FindObjectsOfType<Graphic>()
                .Where(g => g.isActiveAndEnabled && g.raycastTarget && g.canvas != null && g.canvas.enabled && g.rectTransform != null && Holds(g, eventData.position))
                .OrderByDescending(g => g.canvas.sortingOrder);
            foreach (Graphic graphic in hits)
            {
                raycastResults.Add(new RaycastResult { gameObject = graphic.gameObject });
            }
        }

        /// Does the graphic's rectangle, seen on screen, hold the point?
        private static bool Holds(Graphic graphic, Vector2 point)
        {
            Rect rect = graphic.rectTransform.rect;
            Vector3 a = graphic.rectTransform.TransformPoint(new Vector3(rect.x, rect.y, 0f));
            Vector3 b = graphic.rectTransform.TransformPoint(new Vector3(rect.x + rect.width, rect.y + rect.height, 0f));
            Camera camera = graphic.canvas.worldCamera;
            if (camera != null)
            {
                a = camera.WorldToScreenPoint(a);
                b = camera.WorldToScreenPoint(b);
            }
            return point.x >= Mathf.Min(a.x, b.x) && point.x <= Mathf.Max(a.x, b.x) && point.y >= Mathf.Min(a.y, b.y) && point.y <= Mathf.Max(a.y, b.y);
        }
    }
}
