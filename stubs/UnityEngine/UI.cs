// Stand-in for UnityEngine.UI (Text, Image, Scrollbar with its value kept within 0..1),
// UnityEngine.EventSystems (PointerEventData and the pointer handler interfaces: there is no event
// system, the host calls the handlers) and UnityEngine.SceneManagement (a namespace the game
// imports and calls nothing from).
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = string.Empty;
    }

    public class Image : MonoBehaviour
    {
        public Material material;
    }

    public class Scrollbar : MonoBehaviour
    {
        float m_value;

        public float value { get { return m_value; } set { m_value = Mathf.Clamp(value, 0f, 1f); } }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public struct RaycastResult
    {
        public Vector3 worldPosition;
    }

    public class PointerEventData
    {
        public RaycastResult pointerCurrentRaycast;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
