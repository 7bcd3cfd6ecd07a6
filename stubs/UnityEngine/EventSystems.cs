// Stand-in for Unity's UnityEngine.EventSystems (EventSystem whose UI raycasts return what the host placed).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem _current;

        // Stand-in only: the UI hits the host placed; RaycastAll returns them.
        public static readonly List<RaycastResult> PlacedResults = new List<RaycastResult>();

        // The one set, else the first active one in the scene, else a new one made on first use.
        public static EventSystem current
        {
            get
            {
                if (_current == null)
                {
                    _current = FindObjectOfType<EventSystem>();
                    if (_current == null)
                    {
                        _current = new GameObject("EventSystem").AddComponent<EventSystem>();
                    }
                }
                return _current;
            }
            set => _current = value;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            raycastResults.AddRange(PlacedResults);
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}
