// Stand-in for Unity's event system: the host hands pointer events to the handlers itself;
// RaycastAll answers the live active objects whose RectTransform rectangle holds the pointer.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        /// <summary>
        /// Results come in Scene.objects order, unsorted, and any active RectTransform object
        /// counts; Unity's version sorts its hits and only returns graphics that are raycast
        /// targets.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            foreach (GameObject obj in Scene.objects)
            {
                if (obj.transform is RectTransform rect && obj.activeInHierarchy)
                {
                    Vector2 offset = eventData.position - (Vector2)rect.position;
                    if (offset.x >= 0 && offset.y >= 0 && offset.x <= rect.sizeDelta.x && offset.y <= rect.sizeDelta.y)
                    {
                        raycastResults.Add(new RaycastResult { gameObject = obj });
                    }
                }
            }
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        public int pointerId { get; set; }

        public Vector2 position { get; set; }

        public Camera enterEventCamera { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
