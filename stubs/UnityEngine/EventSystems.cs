// Stand-in for the game engine's (UnityEngine.EventSystems) pointer events: the data handed to
// IPointerDownHandler. UI.EventSystemCore finds the target under the pointer.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public RaycastResult pointerCurrentRaycast;
    }

    public class EventSystem : MonoBehaviour { }
}
